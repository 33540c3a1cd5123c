using Foundation;
using AppKit;

namespace MacUploader
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();
            Util.WriteToFile("*****Application Start *****");
            // Any stored value, even "0", counts as present, so only the first launch stores "0"
            // and every later launch stores "1".
            if (NSUserDefaults.StandardUserDefaults.StringForKey("UnioInstalNewDriver") != null)
            {
                NSString key = new NSString("UnioInstalNewDriver");
                NSString obj = new NSString("1");
                NSUserDefaults.StandardUserDefaults.SetValueForKey(obj, key);
               
            }
            else
            {
                NSString key = new NSString("UnioInstalNewDriver");
                NSString obj = new NSString("0");
                NSUserDefaults.StandardUserDefaults.SetValueForKey(obj, key);
            }
            NSApplication.Main(args);
        }
    }
}
