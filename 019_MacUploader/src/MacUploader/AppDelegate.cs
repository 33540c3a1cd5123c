/*
 * Handles the app's delegate callbacks: launch and termination do nothing, and a Dock-icon reopen
 * with no visible window brings the main window back.
 */
using Foundation;
using AppKit;

namespace MacUploader
{
	[Register("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		
		public AppDelegate()
		{
		}

		public override void DidFinishLaunching(NSNotification notification)
		{
			
		}

		public override void WillTerminate(NSNotification notification)
		{
		}

		public override bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows)
		{
			if (!hasVisibleWindows)
			{
				for (int i = 0; i < NSApplication.SharedApplication.Windows.Length; i++)
				{
					
					// Only the first window hosting a ViewController is shown; true is returned in
					// every case.
					if (NSApplication.SharedApplication.Windows[i].ContentViewController is ViewController)
					{
						NSApplication.SharedApplication.Windows[i].MakeKeyAndOrderFront(this);
						return true;
					}
				}
			}
			return true;
		}


	}
}
