// The namespace of the framework's architecture helpers, which GridController imports (nothing in it is used)
namespace CoreFramework.ArchitectureUtils
{
}
