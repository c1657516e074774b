/*
 * Holds the repository that every package controller uses, and the steps they share to turn its
 * results into HTTP answers. ToPackage copies a PackageInfo into the response model, and ListAsync
 * maps a whole listing. LatestAsync keeps the highest version, and DownloadAsync streams a
 * package's file. Each helper takes the repository call's task unawaited and awaits it itself, so
 * each action stays a single expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using Sitecore.PackageManagementService.Abstractions.Packages;
using Sitecore.PackageManagementService.Abstractions.Repositories;
using Sitecore.PackageManagementService.Web.Models;

namespace Sitecore.PackageManagementService.Web.Controllers
{
    /// <summary>
    /// Shared by the package controllers: turns the repository's answers into responses.
    /// </summary>
    public abstract class PackageController : ApiController
    {
        protected PackageController(PackageRepository repository)
        {
            // A missing repository fails construction at once, rather than failing in the first
            // action that uses Repository.
            if (repository == null)
                throw new ArgumentNullException(nameof(repository));

            Repository = repository;
        }


        protected PackageRepository Repository { get; }

        protected static Package ToPackage(PackageInfo packageInfo)
        {
            return new Package
            {
                PackageType = packageInfo.PackageType,
                ProductName = packageInfo.ProductName,
                Version = packageInfo.Version.ToString(),
                Size = packageInfo.Size,
                MetaInfo = packageInfo.MetaInfo,
            };
        }

        protected static async Task<IEnumerable<Package>> ListAsync(Task<IEnumerable<PackageInfo>> packageInfos)
        {
            // ToList runs the mapping once, here, so serialisation gets a finished list rather
            // than a lazy query over the listing.
            return (await packageInfos.ConfigureAwait(false)).Select(ToPackage).ToList();
        }

        /// <summary>
        /// The highest version in the listing, or 404 when the listing is empty.
        /// </summary>
        protected async Task<IHttpActionResult> LatestAsync(Task<IEnumerable<PackageInfo>> packageInfos)
        {
            var latest = (await packageInfos.ConfigureAwait(false)).OrderByDescending(p => p.Version).FirstOrDefault();

            return latest == null ? (IHttpActionResult)NotFound() : Ok(ToPackage(latest));
        }

        protected async Task<HttpResponseMessage> DownloadAsync(Task<PackageInfo> packageInfo)
        {
            // The PackageInfo is awaited first, so a failing lookup never reaches
            // GetPackageStreamAsync. StreamContent then owns the stream and disposes it along with
            // the response.
            var stream = await Repository.GetPackageStreamAsync(await packageInfo.ConfigureAwait(false)).ConfigureAwait(false);
            var response = new HttpResponseMessage { Content = new StreamContent(stream) };
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

            return response;
        }
    }
}
