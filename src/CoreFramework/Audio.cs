// The namespace of the framework's audio helpers, which PuzzleController imports (nothing in it is used)
namespace CoreFramework.Audio
{
}
