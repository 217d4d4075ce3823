// Stand-in for Unity Ads (UnityEngine.Advertisements): the game's code imports the namespace and uses nothing from it yet.
namespace UnityEngine.Advertisements
{
}
