// Stand-in for the WebBrowser control (Internet Explorer), which has no engine under Mono on Debian.
// It renders nothing: it writes each navigation and each InvokeScript call to standard output. It
// stands in for the page's script as well: each line typed on standard input is a call that the
// page would make on the ObjectForScripting of the form in front, run on that form's thread:
// "Name arg ..." calls a public method, "Name value" sets a public field and "Name" reads it; an
// address (http:, file:, or ending in .html) navigates, as a link would.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Windows.Forms
{
    public class WebBrowser : Control
    {
        private static readonly List<WebBrowser> browsers = new List<WebBrowser>();
        private Uri url;
        public HtmlDocument Document { get; } = new HtmlDocument();
        public bool IsWebBrowserContextMenuEnabled { get; set; }
        public bool ScrollBarsEnabled { get; set; }
        public object ObjectForScripting { get; set; }
        public event WebBrowserNavigatedEventHandler Navigated;
        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        static WebBrowser()
        {
            Thread reader = new Thread(ReadCalls);
            reader.IsBackground = true;
            reader.Start();
        }

        public WebBrowser()
        {
            lock (browsers) browsers.Add(this);
        }

        public Uri Url
        {
            get { return url; }
            set
            {
                url = value;
                Console.WriteLine("navigate: " + url);
                if (Navigated != null) Navigated(this, new WebBrowserNavigatedEventArgs(url));
                if (DocumentCompleted != null) DocumentCompleted(this, new WebBrowserDocumentCompletedEventArgs(url));
            }
        }

        // The <title> of the page's file; Internet Explorer's own title when the file is missing.
        public string DocumentTitle
        {
            get
            {
                if (url == null || !url.IsFile) return "";
                if (!File.Exists(url.LocalPath)) return "无法找到该页";
                return Regex.Match(File.ReadAllText(url.LocalPath), "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value.Trim();
            }
        }

        public void Navigate(string urlString)
        {
            Url = new Uri(urlString);
        }

        public override void Refresh()
        {
            Console.WriteLine("refresh: " + url);
        }

        protected override void Dispose(bool disposing)
        {
            lock (browsers) browsers.Remove(this);
            base.Dispose(disposing);
        }

        private static void ReadCalls()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                WebBrowser front = null;
                lock (browsers)
                {
                    foreach (WebBrowser browser in browsers)
                    {
                        Form form = browser.FindForm();
                        if (form != null && form.Visible) front = browser;
                    }
                }
                if (front == null) Console.WriteLine("error: no page in front");
                else if (line.Trim() != "") front.Invoke(new MethodInvoker(() => front.Call(line.Trim())));
            }
        }

        private void Call(string line)
        {
            try
            {
                if (Regex.IsMatch(line, @"^(http|file):|\.html$", RegexOptions.IgnoreCase))
                {
                    Url = new Uri(url, line);
                    return;
                }
                List<string> words = new List<string>();
                foreach (Match m in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
                {
                    words.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
                }
                string name = words[0];
                words.RemoveAt(0);
                if (ObjectForScripting == null) { Console.WriteLine("error: this page has no window.external"); return; }
                Type type = ObjectForScripting.GetType();
                MethodInfo method = Array.Find(type.GetMethods(), m => m.Name == name && m.GetParameters().Length == words.Count);
                FieldInfo field = type.GetField(name);
                if (method != null)
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    object[] values = new object[words.Count];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = Convert.ChangeType(words[i], parameters[i].ParameterType);
                    }
                    object result = method.Invoke(ObjectForScripting, values);
                    if (method.ReturnType != typeof(void)) Console.WriteLine("= " + result);
                }
                else if (field != null && words.Count == 1) field.SetValue(ObjectForScripting, Convert.ChangeType(words[0], field.FieldType));
                else if (field != null && words.Count == 0) Console.WriteLine("= " + field.GetValue(ObjectForScripting));
                else Console.WriteLine("error: no member " + name + " that takes " + words.Count + " arguments");
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }

    public class HtmlDocument
    {
        public HtmlWindow Window { get; } = new HtmlWindow();

        public object InvokeScript(string scriptName)
        {
            return InvokeScript(scriptName, new object[] { });
        }

        public object InvokeScript(string scriptName, object[] args)
        {
            Console.WriteLine("script: " + scriptName + "(" + string.Join(", ", Array.ConvertAll(args, a => "\"" + a + "\"")) + ")");
            return null;
        }
    }

    public class HtmlWindow
    {
        // No script runs here, so no script error is ever raised.
        public event HtmlElementErrorEventHandler Error { add { } remove { } }
    }
}
