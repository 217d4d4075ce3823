// The project's Stores namespace: ServerDataService imports it; nothing in it is used by the files this build holds.
namespace Stores
{
}
