// Stand-in for Visual Studio's managed package framework (Microsoft.VisualStudio.Shell), whose Package
// cannot be sited under Mono: only the members that LantaVanPackage and the Visual Studio stand-in call.
using System;
using System.ComponentModel.Design;

namespace Microsoft.VisualStudio.Shell {
    /// <summary>The base of a package: the host sites it, then it initializes itself.</summary>
    public abstract class Package : IServiceProvider {
        private IServiceProvider _site;
        private OleMenuCommandService _menuCommandService;

        public void SetSite(IServiceProvider site) {
            _site = site;
            Initialize();
        }

        protected virtual void Initialize() {
        }

        /// <summary>The package's own menu command service, or any other service from the site.</summary>
        protected object GetService(Type serviceType) {
            if (serviceType == typeof(IMenuCommandService)) {
                return _menuCommandService ?? (_menuCommandService = new OleMenuCommandService(this));
            }
            return _site?.GetService(serviceType);
        }

        object IServiceProvider.GetService(Type serviceType) {
            return GetService(serviceType);
        }
    }

    public class OleMenuCommandService : MenuCommandService {
        public OleMenuCommandService(IServiceProvider serviceProvider) : base(serviceProvider) {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PackageRegistrationAttribute : Attribute {
        public bool UseManagedResourcesOnly { get; set; }
    }

    /// <summary>Names the package's resources ("#110") for the Help/About dialog.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InstalledProductRegistrationAttribute : Attribute {
        public InstalledProductRegistrationAttribute(string productName, string productDetails, string productId) {
            ProductName = productName;
            ProductDetails = productDetails;
        }

        public string ProductName { get; }
        public string ProductDetails { get; }
        public int IconResourceID { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProvideMenuResourceAttribute : Attribute {
        public ProvideMenuResourceAttribute(string resourceID, int version) {
        }
    }
}
