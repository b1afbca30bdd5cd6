/*
 * Contract for the container tree: list a parent's children, fetch one container or its ancestors,
 * upsert one, and delete a parent's children whose IDs are not in a given list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Enums;

namespace CALVINO.DataAccess.Repositories
{
    public interface IContainerRepository
    {
        Task DeleteAllExceptAsync(Guid parentId, List<Guid> validIds);
        Task<List<ContainerModel>> GetChildContainersAsync(Guid parentId);
        Task InsertOrUpdateAsync(ContainerModel containerModel);
        Task<ContainerModel> GetContainer(Guid containerId);
        Task<IEnumerable<ContainerModel>> GetContainerAncestors(Guid containerId);
    }
}
