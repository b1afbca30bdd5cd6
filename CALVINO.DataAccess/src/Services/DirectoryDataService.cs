/*
 * Fetches a container's contact and organisation directory data from the remote API for the
 * logged-in user. Each method runs the base authentication guard and makes one API call with the
 * current user's token inside a Telemetry.TrackTime block tagged with its IDs. List methods return
 * an empty sequence when the result reports failure, while detail methods return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.Core;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;
using CALVINO.Core.Services;
using CALVINO.Core.Services.Interfaces;
using Obratra.Mobile.Telemetry;

namespace CALVINO.DataAccess.Services
{
    public class DirectoryDataService : DataServiceBase, IDirectoryDataService
    {
        private readonly IAPIService _apiService;
        /// <summary>
        /// Kept alongside the base class's private copy so the current user's token can be read for
        /// each call.
        /// </summary>
        private readonly ICoreContext _coreContext;

        public DirectoryDataService(IAPIService apiService, ICoreContext coreContext)
            : base(coreContext)
        {
            _apiService = apiService;
            _coreContext = coreContext;
        }

        public async Task<ContactDetailModel> ContactDetails(Guid containerID, Guid contactID, CancellationToken cancellationToken)
        {
            // Throws NotAuthenticatedException before any telemetry or API work when no user is
            // authenticated. The token read further down relies on this check having passed.
            this.EnsureIsAuthenticated();

            // The tracked object is disposed when the block exits, after the awaited call has
            // returned or thrown.
            using (Telemetry.TrackTime("API ContactDetails", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() }, 
                { "contactID", contactID.ToString() },
            }))
            {
                var result = await _apiService.RetrieveContactDetailsAsync(containerID, contactID, _coreContext.CurrentUser.Token, cancellationToken);

                // A failed result gives null, so callers must null-check the contact details.
                return result.Success ? result.Model : null;
            }
        }

        public async Task<IEnumerable<ContactSummaryModel>> ContainerContacts(Guid containerID, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API ContainerContacts", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() }, 
            }))
            {
                var result = await _apiService.RetrieveContainerContactsAsync(containerID, _coreContext.CurrentUser.Token, cancellationToken);

                // A failed result gives an empty sequence, so the caller can enumerate it without
                // a null check.
                return result.Success ? result.Model : Enumerable.Empty<ContactSummaryModel>();
            }
        }

        public async Task<IEnumerable<OrganisationSummaryModel>> ContainerOrganisations(Guid containerID, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API ContainerOrganisations", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() }, 
            }))
            {
                var result = await _apiService.RetrieveContainerOrganisationsAsync(containerID, _coreContext.CurrentUser.Token, cancellationToken);

                // As with contacts, a failure gives an empty sequence rather than null.
                return result.Success ? result.Model : Enumerable.Empty<OrganisationSummaryModel>();
            }
        }

        public async Task<OrganisationDetailModel> OrganisationDetails(Guid containerID, Guid organisationID, CancellationToken cancellationToken)
        {
            this.EnsureIsAuthenticated();

            using (Telemetry.TrackTime("API OrganisationDetails", new Dictionary<string, string>() 
            { 
                { "containerID", containerID.ToString() }, 
                { "organisationID", organisationID.ToString() },
            }))
            {
                var result = await _apiService.RetrieveOrganisationDetailsAsync(containerID, organisationID, _coreContext.CurrentUser.Token, cancellationToken);

                // A failed result gives null, matching ContactDetails rather than the list
                // methods.
                return result.Success ? result.Model : null;
            }
        }
    }
}
