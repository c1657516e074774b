/*
 * Turns the updates and hotfixes roots configured in ServiceWrapper into blob container names,
 * lowercase virtual-directory roots and blob path prefixes. The first segment of a root names the
 * container. The rest of the root becomes the virtual root, which the Create*ContainerPath methods
 * put in front of the caller's segments. StorageDefaultDelimiter is used both to join and to split
 * paths, and the repository can replace it at run time, so one instance's output depends on when
 * it is called.
 */
using System;
using System.Linq;
using System.Text;
using Sitecore.PackageManagementService.Abstractions.Configurations;

namespace Sitecore.PackageManagementService.AzureStorageProvider
{
    public class AzureStoragePathFactory
    {
        private readonly ServiceWrapper _serviceWrapper;
        /// <summary>
        /// Separator used both to join segments and to split prefixes; it starts as "/" and the
        /// repository overwrites it with the blob client's DefaultDelimiter when it first creates
        /// the client.
        /// </summary>
        public string StorageDefaultDelimiter { get; set; } = "/";


        public AzureStoragePathFactory(ServiceWrapper serviceWrapper)
        {
            if (serviceWrapper == null)
                throw new ArgumentNullException(nameof(serviceWrapper));

            _serviceWrapper = serviceWrapper;
        }


        public virtual string GetHotfixesContainerName()
        {
            return ExtractContainerNameFromRoot(_serviceWrapper.HotfixesRoot);
        }

        public virtual string GetUpdatesContainerName()
        {
            return ExtractContainerNameFromRoot(_serviceWrapper.UpdatesRoot);
        }


        public virtual string GetUpdatesVirtualStorageRoot()
        {
            return ExtractVirtualDirectoryFromRoot(_serviceWrapper.UpdatesRoot);
        }

        public virtual string GetHotfixesVirtualStorageRoot()
        {
            return ExtractVirtualDirectoryFromRoot(_serviceWrapper.HotfixesRoot);
        }


        public virtual string ExtractLastSegmentFromPrefix(string prefix)
        {
            if (string.IsNullOrWhiteSpace(prefix))
            {
                return string.Empty;
            }

            // Slashes and backslashes are unified before splitting and empty entries are dropped,
            // so "a\b/c/" yields "c"; a prefix made only of separators leaves no segment and Last
            // throws InvalidOperationException.
            var clearUri = prefix
                .Replace(@"\", StorageDefaultDelimiter)
                .Replace("/", StorageDefaultDelimiter);

            return clearUri.Trim().Split(new[] { StorageDefaultDelimiter }, StringSplitOptions.RemoveEmptyEntries).Last();
        }


        public virtual string CreateHotfixesContainerPath(params string[] args)
        {
            return CreateContainerPath(args.Prepend(GetHotfixesVirtualStorageRoot()).ToArray());
        }

        public virtual string CreateUpdatesContainerPath(params string[] args)
        {
            return CreateContainerPath(args.Prepend(GetUpdatesVirtualStorageRoot()).ToArray());
        }

        private string ExtractVirtualDirectoryFromRoot(string rawRoot)
        {
            if (string.IsNullOrWhiteSpace(rawRoot))
            {
                return string.Empty;
            }

            // A slash, a backslash or any character of the current delimiter ends the container
            // name. Everything after the first one, trimmed and lowercased, is the virtual root,
            // so "Updates/Sitecore/Root" gives "sitecore/root" and a root with no separator gives
            // empty.
            var availableDelimiters = new[] { '\\', '/' }.Concat(StorageDefaultDelimiter.ToCharArray()).ToArray();
            var firstDelimiterIndex = rawRoot.IndexOfAny(availableDelimiters);

            if (firstDelimiterIndex == -1)
            {
                return string.Empty;
            }

            var stringWithContainerNameAndVirtualDirectory = rawRoot
                .Substring(firstDelimiterIndex + 1, rawRoot.Length - firstDelimiterIndex - 1)
                .Trim();

            return stringWithContainerNameAndVirtualDirectory.Length > 0
                ? stringWithContainerNameAndVirtualDirectory.ToLower()
                : string.Empty;
        }

        private string ExtractContainerNameFromRoot(string rawRoot)
        {
            if (string.IsNullOrWhiteSpace(rawRoot))
            {
                return string.Empty;
            }

            // The first non-empty segment, lowercased, is the container name, so
            // "Updates/Sitecore/Root" gives "updates".
            var stringFragments = rawRoot.Split(new[] { "/", @"\" }, StringSplitOptions.RemoveEmptyEntries);

            return stringFragments.Any()
                ? stringFragments.First().ToLower()
                : string.Empty;
        }

        private string CreateContainerPath(params string[] args)
        {
            var stringBuilder = new StringBuilder();

            // Blank segments, including an empty virtual root, are skipped and each kept segment
            // is followed by the delimiter, so "sitecore/root", "Prod", "9.0" becomes
            // "sitecore/root/prod/9.0/", ending in the delimiter like a blob directory prefix.
            foreach (var arg in args)
            {
                if (!string.IsNullOrWhiteSpace(arg))
                {
                    stringBuilder.Append(arg);
                    stringBuilder.Append(StorageDefaultDelimiter);
                }
            }

            return stringBuilder.ToString().ToLower();
        }
    }
}
