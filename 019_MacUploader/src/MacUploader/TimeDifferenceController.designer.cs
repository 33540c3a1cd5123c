using Foundation;

namespace MacUploader
{
	partial class TimeDifferenceController
	{
		[Outlet]
		AppKit.NSButton cmdCancel { get; set; }

		[Outlet]
		AppKit.NSButton cmdImport { get; set; }

		[Outlet]
		AppKit.NSTextField lblDeviceTime { get; set; }

		[Outlet]
		AppKit.NSTextField lblSystemTime { get; set; }

		[Outlet]
		AppKit.NSTextField lblTextDeviceTime { get; set; }

		[Outlet]
		AppKit.NSTextField lblTextSystemTime { get; set; }

		[Outlet]
		AppKit.NSTextField lblWarning { get; set; }

		[Action("cmdCancelAction:")]
		partial void cmdCancelAction(Foundation.NSObject sender);

		[Action("cmdImportAction:")]
		partial void cmdImportAction(Foundation.NSObject sender);

		void ReleaseDesignerOutlets()
		{
			if (cmdCancel != null)
			{
				cmdCancel.Dispose();
				cmdCancel = null;
			}

			if (cmdImport != null)
			{
				cmdImport.Dispose();
				cmdImport = null;
			}

			if (lblDeviceTime != null)
			{
				lblDeviceTime.Dispose();
				lblDeviceTime = null;
			}

			if (lblSystemTime != null)
			{
				lblSystemTime.Dispose();
				lblSystemTime = null;
			}

			if (lblTextDeviceTime != null)
			{
				lblTextDeviceTime.Dispose();
				lblTextDeviceTime = null;
			}

			if (lblTextSystemTime != null)
			{
				lblTextSystemTime.Dispose();
				lblTextSystemTime = null;
			}

			if (lblWarning != null)
			{
				lblWarning.Dispose();
				lblWarning = null;
			}
		}
	}
}
