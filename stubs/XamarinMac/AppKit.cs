// Stand-in for Xamarin.Mac's host UI framework (AppKit): the members MacUploader calls, no more.
// Views are plain objects holding their state; nothing is drawn. A sheet is "presented" by
// loading its controller's view (ViewDidLoad), listing its window in NSApplication.Windows (as
// AppKit lists sheets) and calling ViewWillAppear; an alert is written to the console, and so are
// the windows the start opens (NSApplication.Main).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
    public class NSApplication : NSObject
    {
        private readonly List<NSWindow> moWindows = new List<NSWindow>();

        public static NSApplication SharedApplication { get; } = new NSApplication();

        public NSWindow[] Windows { get { lock (moWindows) { return moWindows.ToArray(); } } }

        public static void Init()
        {
        }

        /// <summary>
        /// A window, or a sheet, is in Windows from the moment it is shown until it is closed.
        /// </summary>
        internal void Show(NSWindow poWindow, NSObject poSender)
        {
            lock (moWindows) { moWindows.Add(poWindow); }
            poWindow.MakeKeyAndOrderFront(poSender);
        }

        internal void Close(NSWindow poWindow)
        {
            lock (moWindows) { moWindows.Remove(poWindow); }
        }

        /// <summary>
        /// Opens the main storyboard named in Info.plist (NSMainStoryboardFile), shows its initial
        /// window and tells the registered application delegate that launching has finished. The
        /// calling thread is the main thread: it runs what the start hands back to it (the rest of
        /// an async ViewDidLoad after its awaits) until every async void method begun there has
        /// ended; an exception left in one ends Main, as it ends the program on the Mac. Then the
        /// windows the start opened are written to the console and Main returns: the stand-in takes
        /// no clicks.
        /// </summary>
        public static void Main(string[] args)
        {
            var loBefore = SynchronizationContext.Current;
            var loMainLoop = new cMainLoop();
            var laWindowsBefore = SharedApplication.Windows;
            SynchronizationContext.SetSynchronizationContext(loMainLoop);
            try
            {
                var loStoryboard = new NSStoryboard(NSBundle.MainBundle.InfoDictionary["NSMainStoryboardFile"]?.ToString() ?? "Main");
                var loContent = loStoryboard.InstantiateInitialContentController();
                var loWindow = new NSWindow { ContentViewController = loContent };
                SharedApplication.Show(loWindow, null);

                var loDelegateType = NSStoryboard.FindRegisteredType("AppDelegate");
                var loDelegate = loDelegateType == null ? null : (NSApplicationDelegate)Activator.CreateInstance(loDelegateType);
                loDelegate?.DidFinishLaunching(new NSNotification());
                loMainLoop.Run();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(loBefore);
            }
            foreach (var loWindow in SharedApplication.Windows.Except(laWindowsBefore))
            {
                Console.WriteLine(loWindow.Describe());
            }
        }

        /// <summary>
        /// The main thread's loop while Main runs: work posted to it runs there, one piece at a time.
        /// </summary>
        private class cMainLoop : SynchronizationContext
        {
            private readonly BlockingCollection<Action> moWork = new BlockingCollection<Action>();
            private int miOperations;

            public override void Post(SendOrPostCallback poCallback, object poState) { moWork.Add(() => poCallback(poState)); }

            public override void OperationStarted() { Interlocked.Increment(ref miOperations); }

            // Wakes Run, which then sees whether anything is still running.
            public override void OperationCompleted() { Interlocked.Decrement(ref miOperations); Post(s => { }, null); }

            internal void Run()
            {
                while (Volatile.Read(ref miOperations) > 0 || moWork.Count > 0)
                {
                    moWork.Take()();
                }
            }
        }
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification) { }

        public virtual void WillTerminate(NSNotification notification) { }

        public virtual bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows) { return false; }
    }

    public class NSWindow : NSObject
    {
        private NSViewController moContentViewController;

        public string Title { get; set; }

        public NSViewController ContentViewController
        {
            get { return moContentViewController; }
            set { moContentViewController = value; value.View.Window = this; }
        }

        public void MakeKeyAndOrderFront(NSObject sender)
        {
            ContentViewController?.ViewWillAppear();
        }

        /// <summary>
        /// What the stand-in shows of a window: its title, then each outlet of its controller that
        /// holds text and is not hidden, one a line ("outlet: text").
        /// </summary>
        internal string Describe()
        {
            var loController = ContentViewController;
            var loLines = loController.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => p.GetCustomAttribute<OutletAttribute>() != null)
                .Select(p => new { p.Name, View = p.GetValue(loController) as NSObject })
                .Where(o => !string.IsNullOrEmpty(o.View?.Text) && !((o.View as NSView)?.Hidden ?? false))
                .Select(o => "  " + o.Name + ": " + o.View.Text);
            return string.Join(Environment.NewLine, new[] { "[NSWindow] " + Title + " (" + loController.GetType().Name + ")" }.Concat(loLines));
        }
    }

    public class NSViewController : NSObject
    {
        private NSView moView;

        public NSViewController(IntPtr handle) { }

        public NSStoryboard Storyboard { get; internal set; }

        /// <summary>
        /// The view loads on first use and ViewDidLoad runs then, as in AppKit.
        /// </summary>
        public NSView View
        {
            get
            {
                if (moView == null)
                {
                    moView = new NSView();
                    ViewDidLoad();
                }
                return moView;
            }
        }

        public virtual NSObject RepresentedObject { get; set; }

        public virtual void ViewDidLoad() { }

        public virtual void ViewWillAppear() { }

        public void PresentViewControllerAsSheet(NSViewController poController)
        {
            NSApplication.SharedApplication.Show(new NSWindow { ContentViewController = poController }, this);
        }

        public void DismissViewController(NSViewController poController)
        {
            NSApplication.SharedApplication.Close(poController.View.Window);
            poController.View.Window = null;
        }

        public void DismissController(NSObject sender)
        {
            DismissViewController(this);
        }
    }

    /// <summary>
    /// Reads the program's storyboard (Main.storyboard beside the program) and makes a scene's
    /// controller: the class named by customClass, each outlet filled with a view of the kind the
    /// outlet's destination element names.
    /// </summary>
    public class NSStoryboard : NSObject
    {
        private static readonly Dictionary<string, Type> moViewTypes = new Dictionary<string, Type>
        {
            { "view", typeof(NSView) }, { "box", typeof(NSBox) }, { "textField", typeof(NSTextField) },
            { "secureTextField", typeof(NSSecureTextField) }, { "textFieldCell", typeof(NSTextFieldCell) },
            { "button", typeof(NSButton) }, { "buttonCell", typeof(NSButtonCell) }, { "popUpButton", typeof(NSPopUpButton) },
            { "tabView", typeof(NSTabView) }, { "tabViewItem", typeof(NSTabViewItem) }, { "textView", typeof(NSTextView) },
        };

        private readonly XDocument moDocument;

        internal NSStoryboard(string ptName)
        {
            moDocument = XDocument.Load(NSBundle.MainBundle.PathForResource(ptName, "storyboard"));
        }

        internal static Type FindRegisteredType(string ptName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(loAssembly => { try { return loAssembly.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(loType => loType.GetCustomAttribute<RegisterAttribute>(false)?.Name == ptName
                    || (loType.Name == ptName && typeof(NSObject).IsAssignableFrom(loType)));
        }

        internal NSViewController InstantiateInitialContentController()
        {
            // initialViewController is a window controller whose content is its relationship segue's destination.
            var ltInitialId = moDocument.Root.Attribute("initialViewController").Value;
            var loWindowController = moDocument.Descendants().First(e => (string)e.Attribute("id") == ltInitialId);
            var ltContentId = loWindowController.Descendants("segue").First().Attribute("destination").Value;
            return CreateController(moDocument.Descendants("viewController").First(e => (string)e.Attribute("id") == ltContentId));
        }

        public NSObject InstantiateControllerWithIdentifier(string ptIdentifier)
        {
            var loScene = moDocument.Descendants("viewController").FirstOrDefault(e => (string)e.Attribute("storyboardIdentifier") == ptIdentifier);
            if (loScene == null)
                throw new ArgumentException("Storyboard doesn't contain a controller with identifier '" + ptIdentifier + "'");
            return CreateController(loScene);
        }

        private NSViewController CreateController(XElement poScene)
        {
            var loType = FindRegisteredType(poScene.Attribute("customClass").Value);
            var loController = (NSViewController)Activator.CreateInstance(loType, IntPtr.Zero);
            loController.Storyboard = this;

            var loObjects = poScene.Descendants().Where(e => e.Attribute("id") != null).ToDictionary(e => e.Attribute("id").Value);
            foreach (var loOutlet in poScene.Element("connections")?.Elements("outlet") ?? Enumerable.Empty<XElement>())
            {
                var loView = Activator.CreateInstance(moViewTypes[loObjects[loOutlet.Attribute("destination").Value].Name.LocalName]);
                loType.GetProperty(loOutlet.Attribute("property").Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .SetValue(loController, loView);
            }
            return loController;
        }
    }

    public class NSView : NSObject
    {
        public bool Hidden { get; set; }

        public NSWindow Window { get; internal set; }
    }

    public class NSBox : NSView
    {
    }

    public class NSTabView : NSView
    {
    }

    public class NSTabViewItem : NSObject
    {
        public string Label { get; set; }

        internal override string Text { get { return Label; } }
    }

    public class NSTextView : NSView
    {
        public string Value { get; set; }
    }

    public class NSControl : NSView
    {
        public bool Enabled { get; set; } = true;
    }

    public class NSTextField : NSControl
    {
        private NSAttributedString moAttributedStringValue;

        public string StringValue { get; set; } = "";

        internal override string Text { get { return StringValue; } }

        public NSAttributedString AttributedStringValue
        {
            get { return moAttributedStringValue; }
            set { moAttributedStringValue = value; StringValue = value.Value; }
        }
    }

    public class NSSecureTextField : NSTextField
    {
        internal override string Text { get { return new string('*', StringValue.Length); } }
    }

    public class NSCell : NSObject
    {
    }

    public class NSTextFieldCell : NSCell
    {
        public string StringValue { get; set; } = "";

        internal override string Text { get { return StringValue; } }
    }

    public class NSButtonCell : NSCell
    {
    }

    public class NSButton : NSControl
    {
        public string Title { get; private set; } = "";

        public bool Transparent { get; set; }

        internal override string Text { get { return Title; } }

        public void SetTitleWithMnemonic(string ptTitle)
        {
            Title = ptTitle;
        }
    }

    public class NSMenuItem : NSObject
    {
        public NSMenuItem(string ptTitle) { Title = ptTitle; }

        public string Title { get; }
    }

    public class NSPopUpButton : NSButton
    {
        private readonly List<NSMenuItem> moItems = new List<NSMenuItem>();

        public nint IndexOfSelectedItem { get; private set; } = -1;

        public NSMenuItem SelectedItem { get { return IndexOfSelectedItem < 0 ? null : moItems[(int)IndexOfSelectedItem]; } }

        /// <summary>
        /// The items, the selected one in brackets.
        /// </summary>
        internal override string Text { get { return string.Join(", ", moItems.Select((o, i) => i == IndexOfSelectedItem ? "[" + o.Title + "]" : o.Title)); } }

        public void AddItem(string ptTitle)
        {
            moItems.Add(new NSMenuItem(ptTitle));
            // As in AppKit, the first item added becomes the selected one.
            if (IndexOfSelectedItem < 0) IndexOfSelectedItem = 0;
        }

        public void AddItems(string[] paTitles)
        {
            foreach (var ltTitle in paTitles) AddItem(ltTitle);
        }

        public void SelectItem(nint piIndex)
        {
            IndexOfSelectedItem = piIndex;
        }
    }

    public enum NSImageName
    {
        Caution
    }

    public class NSImage : NSObject
    {
        public static NSImage ImageNamed(NSImageName peName) { return new NSImage(); }
    }

    /// <summary>
    /// An alert is written to the console, and the user answers with the first button.
    /// </summary>
    public class NSAlert : NSObject
    {
        public string MessageText { get; set; }

        public string InformativeText { get; set; }

        public NSImage Icon { get; set; }

        public nint RunModal()
        {
            Console.WriteLine("[NSAlert] " + MessageText + ": " + InformativeText);
            return 1000;
        }
    }

    public class NSWorkspace : NSObject
    {
        public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();

        public bool OpenFile(string ptFullPath, string ptAppName)
        {
            return System.IO.File.Exists(ptFullPath);
        }
    }

    public enum NSTextAlignment
    {
        Left = 0,
        Right = 1,
        Center = 2
    }

    public enum NSUnderlineStyle
    {
        None = 0,
        Single = 1
    }

    public static class NSStringAttributeKey
    {
        public static NSString UnderlineStyle { get; } = new NSString("NSUnderline");

        public static NSString ParagraphStyle { get; } = new NSString("NSParagraphStyle");
    }

    public class NSParagraphStyle : NSObject
    {
        public static NSParagraphStyle DefaultParagraphStyle { get { return new NSParagraphStyle(); } }

        public override NSObject MutableCopy()
        {
            return new NSMutableParagraphStyle();
        }
    }

    public class NSMutableParagraphStyle : NSParagraphStyle
    {
        public NSTextAlignment Alignment { get; set; }
    }
}
