/*
 * Reads and writes the local SQLite Container table, whose rows form a tree through ParentId, and
 * maps rows to ContainerModel. The child listing joins Favourites to fill IsFavourite, while
 * GetContainer reads the Container row alone. A sync caller can upsert each current child and then
 * call DeleteAllExceptAsync to drop the parent's children that are no longer listed.
 * GetContainerAncestors walks ParentId links upward inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Interfaces;
using CALVINO.DataAccess.Repositories.PersistenceModels;

namespace CALVINO.DataAccess.Repositories
{
    public class ContainerRepository : BaseRepository, IContainerRepository
    {
        public ContainerRepository(ISqliteProvider sqliteProvider) : base(sqliteProvider)
        {
        }

        public virtual async Task<List<ContainerModel>> GetChildContainersAsync(Guid parentId)
        {
            // The LEFT JOIN keeps containers that have no Favourites row, and f.IsFavourite is
            // NULL for them; a container with several Favourites rows is returned once per row.
            var sql = @"SELECT c.*, f.IsFavourite
                        FROM Container c
                        LEFT JOIN Favourites f on f.ContainerId == c.Id
                        WHERE c.ParentId == ?";
            sql += " ORDER BY c.Name";
            var childContainers = await SqliteAsyncConnection.QueryAsync<Container>(sql, parentId);
            return childContainers.Select(PersistenceToContainerModel).ToList();
        }

        public async Task InsertOrUpdateAsync(ContainerModel containerModel)
        {
            // Upsert on the primary key; IsFavourite is taken from the model and written to the
            // Container row.
            await SqliteAsyncConnection.InsertOrReplaceAsync(ContainerModelToPersistence(containerModel));
        }

        public async Task DeleteAllExceptAsync(Guid parentId, List<Guid> validIds)
        {
            // Only direct children of parentId are considered, so deeper descendants stay; an
            // empty validIds list deletes every child of that parent, one statement per row.
            var toDelete = await SqliteAsyncConnection.Table<Container>().Where(c => c.ParentId == parentId && !validIds.Contains(c.Id)).ToListAsync();
            foreach (var item in toDelete)
            {
                await SqliteAsyncConnection.DeleteAsync(item);
            }
        }

        private Container ContainerModelToPersistence(ContainerModel containerModel)
        {
            return new Container()
            {
                Id = containerModel.ID,
                ParentId = containerModel.ParentContainerID,
                Name = containerModel.Name,
                Description = containerModel.Description,
                ContainerType = containerModel.ContainerType,
                DateCreated = containerModel.DateCreated,
                IsFavourite = containerModel.IsFavourite,
            };
        }

        private ContainerModel PersistenceToContainerModel(Container persistenceContainer)
        {
            if (persistenceContainer == null)
                return null;

            return new ContainerModel()
            {
                ID = persistenceContainer.Id,
                ParentContainerID = persistenceContainer.ParentId,
                Name = persistenceContainer.Name,
                Description = persistenceContainer.Description,
                ContainerType = persistenceContainer.ContainerType,
                DateCreated = persistenceContainer.DateCreated,
                IsFavourite = persistenceContainer.IsFavourite,
            };
        }

        public async Task<ContainerModel> GetContainer(Guid containerId)
        {
            // FindAsync looks up by primary key and yields null when no row exists, which the
            // mapper passes on as null.
            var container = await SqliteAsyncConnection.FindAsync<Container>(containerId);

            return PersistenceToContainerModel(container);
        }

        public async Task<IEnumerable<ContainerModel>> GetContainerAncestors(Guid containerId)
        {
            // A stack is filled from the starting container up toward the root, so enumeration
            // gives the root first. For the chain A (root) to B to C, starting at C it pushes C,
            // B, A and yields A, B, C. The start itself is included, and an unknown ID gives an
            // empty result.
            var ancestors = new Stack<ContainerModel>();

            // The walk issues one Find per level on the single connection handed to the
            // transaction, so all levels are read inside the same transaction.
            await SqliteAsyncConnection.RunInTransactionAsync(conn =>
            {
                var current = conn.Find<Container>(containerId);

                while (current != null)
                {
                    ancestors.Push(PersistenceToContainerModel(current));
                    // The loop ends when the parent ID matches no row, which is how the top of the
                    // chain is reached.
                    current = conn.Find<Container>(current.ParentId);
                }
            });
            return ancestors;
        }
    }
}
