// Stand-in for Stompy Robot's SRDebugger/SRF: disabled, with no panel or bug-report sheet to show.
using System;

public static class SRDebug
{
    public static SRDebugger.IDebugService Instance { get; } = new SRDebugger.DebugService();

    public static void Init() { }
}

namespace SRDebugger
{
    public delegate void VisibilityChangedDelegate(bool isVisible);

    public interface IDebugService
    {
        bool IsDebugPanelVisible { get; }
        event VisibilityChangedDelegate PanelVisibilityChanged;
        void ShowBugReportSheet(Action<bool> onComplete = null, bool takeScreenshot = true, string descriptionContent = null);
    }

    internal sealed class DebugService : IDebugService
    {
        public bool IsDebugPanelVisible => false;
        public event VisibilityChangedDelegate PanelVisibilityChanged { add { } remove { } }

        // There is no bug-report sheet: the request completes unsent.
        public void ShowBugReportSheet(Action<bool> onComplete = null, bool takeScreenshot = true, string descriptionContent = null) => onComplete?.Invoke(false);
    }

    public sealed class Settings
    {
        public static Settings Instance { get; } = new Settings();
        public bool IsEnabled => false;
    }
}

namespace SRDebugger.UI.Other
{
    public class BugReportSheetController
    {
        public static event Action<bool> OnOnEnable;
    }
}

namespace SRDebugger.Services { internal static class NamespaceMarker { } }
namespace SRDebugger.UI.Controls { internal static class NamespaceMarker { } }
namespace SRF { internal static class NamespaceMarker { } }
namespace SRF.Service { internal static class NamespaceMarker { } }
