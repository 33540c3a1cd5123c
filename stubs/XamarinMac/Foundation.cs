// Stand-in for Xamarin.Mac's host UI framework (Foundation): the members MacUploader calls, no
// more. Plain managed objects so the controllers run under Mono without macOS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string ptName) { Name = ptName; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public ActionAttribute(string ptSelector) { Selector = ptSelector; }
        public string Selector { get; }
    }

    public class NSObject : IDisposable
    {
        /// <summary>
        /// The one "main thread": work handed to InvokeOnMainThread runs at once, one piece at a
        /// time.
        /// </summary>
        private static readonly object moMainThreadLock = new object();

        public virtual void Dispose()
        {
        }

        public void InvokeOnMainThread(Action poAction)
        {
            lock (moMainThreadLock)
            {
                poAction();
            }
        }

        public virtual void SetValueForKey(NSObject poValue, NSString ptKey)
        {
        }

        public virtual NSObject MutableCopy()
        {
            return (NSObject)MemberwiseClone();
        }

        /// <summary>
        /// The text a view shows, for NSWindow.Describe; none for other objects.
        /// </summary>
        internal virtual string Text { get { return null; } }
    }

    public class NSString : NSObject
    {
        private readonly string mtValue;

        public NSString(string ptValue) { mtValue = ptValue; }

        public override string ToString() { return mtValue; }
    }

    public class NSNumber : NSObject
    {
        private int miValue;

        public static NSNumber FromInt32(int piValue) { return new NSNumber { miValue = piValue }; }
    }

    public struct NSRange
    {
        public NSRange(nint piLocation, nint piLength) { Location = piLocation; Length = piLength; }
        public nint Location { get; }
        public nint Length { get; }
    }

    public class NSAttributedString : NSObject
    {
        public NSAttributedString(string ptValue) { Value = ptValue ?? ""; }
        public string Value { get; }
        public nint Length { get { return Value.Length; } }
    }

    public class NSMutableAttributedString : NSAttributedString
    {
        private readonly Dictionary<string, NSObject> moAttributes = new Dictionary<string, NSObject>();

        public NSMutableAttributedString(string ptValue) : base(ptValue) { }

        public void AddAttribute(NSString ptName, NSObject poValue, NSRange poRange)
        {
            moAttributes[ptName.ToString()] = poValue;
        }
    }

    public class NSNotification : NSObject
    {
    }

    public class NSDictionary : NSObject
    {
        private readonly Dictionary<string, NSObject> moValues = new Dictionary<string, NSObject>();

        internal NSDictionary(Dictionary<string, NSObject> poValues) { moValues = poValues; }

        /// <summary>
        /// A property list's &lt;dict&gt; of &lt;key&gt;/&lt;string&gt; pairs; none when the file is missing.
        /// </summary>
        internal static Dictionary<string, NSObject> ReadPropertyList(string ptPath)
        {
            var loValues = new Dictionary<string, NSObject>();
            if (File.Exists(ptPath))
            {
                var loElements = XDocument.Load(ptPath).Root.Element("dict").Elements().ToList();
                for (int i = 0; i + 1 < loElements.Count; i += 2)
                {
                    loValues[loElements[i].Value] = new NSString(loElements[i + 1].Value);
                }
            }
            return loValues;
        }

        public NSObject this[string ptKey]
        {
            get { return moValues.TryGetValue(ptKey, out var loValue) ? loValue : null; }
        }
    }

    /// <summary>
    /// The user defaults, kept as on the Mac in a property list in the user's folder,
    /// $HOME/Library/Preferences/&lt;CFBundleName&gt;.plist (a &lt;dict&gt; of &lt;key&gt;/&lt;string&gt; pairs):
    /// read at first use and written at every change, so a later run finds them.
    /// </summary>
    public class NSUserDefaults : NSObject
    {
        private readonly string mtPath = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Library", "Preferences", NSBundle.MainBundle.InfoDictionary["CFBundleName"] + ".plist");
        private readonly Dictionary<string, NSObject> moValues;

        private NSUserDefaults() { moValues = NSDictionary.ReadPropertyList(mtPath); }

        public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();

        public NSObject this[string ptKey]
        {
            get { lock (moValues) { return moValues.TryGetValue(ptKey, out var loValue) ? loValue : null; } }
        }

        public string StringForKey(string ptKey)
        {
            return this[ptKey]?.ToString();
        }

        public override void SetValueForKey(NSObject poValue, NSString ptKey)
        {
            lock (moValues)
            {
                moValues[ptKey.ToString()] = poValue;
                Directory.CreateDirectory(Path.GetDirectoryName(mtPath));
                new XDocument(new XElement("plist", new XAttribute("version", "1.0"), new XElement("dict",
                    moValues.Select(p => new[] { new XElement("key", p.Key), new XElement("string", p.Value.ToString()) })))).Save(mtPath);
            }
        }
    }

    /// <summary>
    /// The application bundle is the program's folder: resources lie in it, Info.plist holds the
    /// bundle's keys.
    /// </summary>
    public class NSBundle : NSObject
    {
        private NSDictionary moInfoDictionary;

        public static NSBundle MainBundle { get; } = new NSBundle();

        internal string ResourcePath { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public string PathForResource(string ptName, string ptType)
        {
            return PathForResource(ptName, ptType, "");
        }

        public string PathForResource(string ptName, string ptType, string ptDirectory)
        {
            var ltPath = Path.Combine(ResourcePath, ptDirectory, ptName + "." + ptType);
            return File.Exists(ltPath) ? ltPath : null;
        }

        public NSDictionary InfoDictionary
        {
            get
            {
                if (moInfoDictionary == null)
                {
                    moInfoDictionary = new NSDictionary(NSDictionary.ReadPropertyList(Path.Combine(ResourcePath, "Info.plist")));
                }
                return moInfoDictionary;
            }
        }
    }
}
