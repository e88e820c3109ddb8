// Stand-in placeholders: src/ names these SharePoint namespaces only in using directives,
// so each holds one empty type.
namespace Microsoft.SharePoint.Security
{
    public sealed class SharePointPermission
    {
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
    }
}

namespace Microsoft.SharePoint.Administration
{
    public class SPFarm
    {
    }
}
