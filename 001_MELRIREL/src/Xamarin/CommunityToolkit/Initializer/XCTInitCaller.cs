/*
 * Initialises the Xamarin Community Toolkit through a single XCT.Init call.
 */
using Xamarin.CommunityToolkit.Helpers;

namespace  Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit() => 
            XCT.Init();
    }
}
