// Stand-in for the TouchScript input library: Swipe.cs and SliderList.cs name its namespaces in
// using lines and call nothing from them, so no gesture exists here and none is ever raised.
namespace TouchScript
{
}

namespace TouchScript.Gestures
{
}

namespace TouchScript.Gestures.Simple
{
}
