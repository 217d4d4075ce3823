// The namespace of the game's entry scripts, which the overlay and IAP files import (nothing in it is used)
namespace Main
{
}
