// Stand-in for the parts of the Visual Studio shell (Microsoft.VisualStudio.Shell.15.0) that the
// package calls. The real assembly restores but its AsyncPackage constructor needs WPF, which Mono
// lacks. The host (stubs/SsmsHost) sites the package with LoadAsync, as the shell would.
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;

namespace Microsoft.VisualStudio
{
    public static class VSConstants
    {
        public static class UICONTEXT
        {
            public const string NoSolution_string = "{ADFC4E64-0397-11D1-9F4E-00A0C911004F}";
        }
    }
}

namespace Microsoft.VisualStudio.Shell
{
    public interface IAsyncServiceProvider
    {
        Task<object> GetServiceAsync(Type serviceType);
    }

    public class ServiceProgressData
    {
    }

    public abstract class AsyncPackage : IAsyncServiceProvider, IServiceProvider
    {
        private readonly CancellationTokenSource _disposal = new CancellationTokenSource();
        private IServiceProvider _shell;

        public JoinableTaskFactory JoinableTaskFactory => ThreadHelper.JoinableTaskFactory;

        /// <summary>
        /// Nothing here ever cancels this token, whereas the Visual Studio AsyncPackage cancels it
        /// when the package is disposed.
        /// </summary>
        public CancellationToken DisposalToken => _disposal.Token;

        /// <summary>
        /// What the shell does when it loads a package: sites it on the shell's services and runs
        /// InitializeAsync. Called on the UI thread.
        /// </summary>
        public Task LoadAsync(IServiceProvider shell)
        {
            _shell = shell;
            return InitializeAsync(DisposalToken, new Progress<ServiceProgressData>());
        }

        protected virtual Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress) => Task.CompletedTask;

        public Task<object> GetServiceAsync(Type serviceType) => Task.FromResult(_shell?.GetService(serviceType));

        object IServiceProvider.GetService(Type serviceType) => _shell?.GetService(serviceType);
    }

    public static class ThreadHelper
    {
        private static JoinableTaskContext _joinableTaskContext;

        /// <summary>
        /// Created by its first user, which must be the UI thread with its synchronization context
        /// installed, as the shell's is.
        /// </summary>
        public static JoinableTaskContext JoinableTaskContext => _joinableTaskContext ?? (_joinableTaskContext = new JoinableTaskContext());

        public static JoinableTaskFactory JoinableTaskFactory => JoinableTaskContext.Factory;

        public static void ThrowIfNotOnUIThread()
        {
            if (!JoinableTaskContext.IsOnMainThread)
                throw new COMException("This call must be made on the UI thread.", unchecked((int)0x8001010E));
        }
    }

    public class OleMenuCommandService : MenuCommandService
    {
        public OleMenuCommandService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }

    public static class VsShellUtilities
    {
        /// <summary>
        /// msgButton and defaultButton are ignored, so every box shows only an OK button, and any
        /// icon but critical or warning shows as information; the Visual Studio helper shows the
        /// buttons and icon it is given.
        /// </summary>
        public static int ShowMessageBox(IServiceProvider serviceProvider, string message, string title, OLEMSGICON icon, OLEMSGBUTTON msgButton, OLEMSGDEFBUTTON defaultButton)
        {
            var messageBoxIcon = icon == OLEMSGICON.OLEMSGICON_CRITICAL ? MessageBoxIcon.Error : icon == OLEMSGICON.OLEMSGICON_WARNING ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
            return (int)MessageBox.Show(message, title, MessageBoxButtons.OK, messageBoxIcon);
        }
    }

    public enum PackageAutoLoadFlags
    {
        BackgroundLoad = 2
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PackageRegistrationAttribute : Attribute
    {
        public bool UseManagedResourcesOnly { get; set; }
        public bool AllowsBackgroundLoading { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InstalledProductRegistrationAttribute : Attribute
    {
        public InstalledProductRegistrationAttribute(string productName, string productDetails, string productId)
        {
            ProductName = productName;
            ProductDetails = productDetails;
            ProductId = productId;
        }

        public string ProductName { get; }
        public string ProductDetails { get; }
        public string ProductId { get; }
        public int IconResourceID { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvideMenuResourceAttribute : Attribute
    {
        public ProvideMenuResourceAttribute(string resourceID, int version)
        {
            ResourceID = resourceID;
            Version = version;
        }

        public string ResourceID { get; }
        public int Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvideAutoLoadAttribute : Attribute
    {
        public ProvideAutoLoadAttribute(string cmdUiContextGuid, PackageAutoLoadFlags flags)
        {
            LoadGuid = new Guid(cmdUiContextGuid);
            Flags = flags;
        }

        public Guid LoadGuid { get; }
        public PackageAutoLoadFlags Flags { get; }
    }
}
