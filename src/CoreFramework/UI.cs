// The namespace of the framework's UI helpers, which the overlay pages import (nothing in it is used)
namespace CoreFramework.UI
{
}
