// Stand-in for the EasyDownloader asset's namespaces, which some scripts import without using any
// of their members; UploadAndDownload (001_part) is the download component itself.
namespace EasyDownloader
{
    internal static class Imported { }
}

namespace EasyDownloader.Packages
{
    internal static class Imported { }
}
