/*
 * Entry point: starts UIKit with AppDelegate as the delegate class.
 */
using ObjCRuntime;
using UIKit;

namespace BriroTor.Maui;

public static class Program
{
    public static void Main(string[] args)
    {
        UIApplication.Main(args, null, typeof(AppDelegate));
    }
}
