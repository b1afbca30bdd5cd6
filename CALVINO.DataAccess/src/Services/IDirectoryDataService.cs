/*
 * Declares asynchronous directory reads within a container: lists of contact and organisation
 * summaries, and the detail of one contact or organisation. The detail calls take both the
 * container ID and the item ID, and each call accepts a CancellationToken.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using CALVINO.Core.Models;

namespace CALVINO.DataAccess.Services
{
    public interface IDirectoryDataService
    {
        Task<IEnumerable<ContactSummaryModel>> ContainerContacts(Guid containerID, CancellationToken cancellationToken);

        Task<IEnumerable<OrganisationSummaryModel>> ContainerOrganisations(Guid containerID, CancellationToken cancellationToken);

        Task<ContactDetailModel> ContactDetails(Guid containerID, Guid contactID, CancellationToken cancellationToken);

        Task<OrganisationDetailModel> OrganisationDetails(Guid containerID, Guid organisationID, CancellationToken cancellationToken);
    }
}
