// Stand-in for Visual Studio, the host that loads LantaVan: it sites LantaVanPackage with a stand-in
// automation object (DTE2) whose selection is the files named on the command line, and clicks the button
// that LantaVan.vsct declares under that name: mono VisualStudio.exe <command> [file ...]
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;
using ValsaZo.LantaVan;
using Members = System.Collections.Generic.Dictionary<string, System.Func<object[], object>>;

namespace VisualStudio {
    public static class Program {
        public static int Main(string[] args) {
            if (args.Length == 0) {
                Console.Error.WriteLine("usage: VisualStudio.exe <command> [file ...]");
                return 2;
            }
            CommandID command = FindCommand(args[0]);
            if (command == null || !Load(args.Skip(1).ToArray()).GlobalInvoke(command)) {
                Console.Error.WriteLine(args[0] + " is not a command of the package");
                return 1;
            }
            return 0;
        }

        /// <summary>Sites a new package with the selection given, and returns its menu command service.</summary>
        public static IMenuCommandService Load(string[] selection) {
            LantaVanPackage package = new LantaVanPackage();
            package.SetSite(new Site(Automation(selection)));
            return (IMenuCommandService)((IServiceProvider)package).GetService(typeof(IMenuCommandService));
        }

        /// <summary>The command set GUID and ID of the button named so in LantaVan.vsct, or null.</summary>
        public static CommandID FindCommand(string name) {
            XNamespace ns = "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable";
            XDocument vsct = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LantaVan.vsct"));
            XElement button = vsct.Descendants(ns + "Button").FirstOrDefault(b => (string)b.Attribute("id") == name);
            if (button == null) {
                return null;
            }
            XElement set = vsct.Descendants(ns + "GuidSymbol").First(g => (string)g.Attribute("name") == (string)button.Attribute("guid"));
            XElement id = set.Elements(ns + "IDSymbol").First(s => (string)s.Attribute("name") == name);
            return new CommandID(new Guid((string)set.Attribute("value")), Convert.ToInt32((string)id.Attribute("value"), 16));
        }

        private static DTE2 Automation(string[] files) {
            SelectedItem[] items = files.Select(file => Stand.Of<SelectedItem>(new Members {
                ["get_ProjectItem"] = none => Stand.Of<ProjectItem>(new Members {
                    ["get_FileNames"] = index => new[] { file }[(short)index[0] - 1]
                })
            })).ToArray();
            SelectedItems selection = Stand.Of<SelectedItems>(new Members {
                ["Item"] = index => items[(int)index[0] - 1],
                ["GetEnumerator"] = none => items.GetEnumerator()
            });
            return Stand.Of<DTE2>(new Members { ["get_SelectedItems"] = none => selection });
        }

        private sealed class Site : IServiceProvider {
            private readonly DTE2 _automation;

            public Site(DTE2 automation) {
                _automation = automation;
            }

            public object GetService(Type serviceType) {
                return serviceType == typeof(SDTE) ? _automation : null;
            }
        }

        /// <summary>Answers the calls of an interface from a table of its members by name.</summary>
        private sealed class Stand : RealProxy {
            private readonly Members _members;

            private Stand(Type type, Members members) : base(type) {
                _members = members;
            }

            public static T Of<T>(Members members) {
                return (T)new Stand(typeof(T), members).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage message) {
                IMethodCallMessage call = (IMethodCallMessage)message;
                return new ReturnMessage(_members[call.MethodName](call.InArgs), null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
