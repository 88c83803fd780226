/*
 * Generic asynchronous persistence over entity types: querying, saving, deleting, and linking or
 * unlinking a parent and child by their ids.
 */
using HelpDesk.Services.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace HelpDesk.Services.Interfaces
{
    public interface IRepository
    {
        /// <summary>
        /// parameters defaults to null, so callers may omit it.
        /// </summary>
        Task<IList<TEntity>> GetAll<TEntity>(QueryParameters parameters = null);
        /// <summary>
        /// Save, Delete, Attach and Detach require IdHolder entities; Save also needs a
        /// parameterless constructor.
        /// </summary>
        Task<TEntity> Save<TEntity>(TEntity entity) where TEntity : IdHolder, new();
        Task Delete<TEntity>(TEntity entity) where TEntity : IdHolder;
        Task Attach<TParentEntity, TChildEntity>(int parentEntityId, int childEntityId) where TParentEntity : IdHolder, new() where TChildEntity : IdHolder, new();
        Task Detach<TParentEntity, TChildEntity>(int parentEntityId, int childEntityId) where TParentEntity : IdHolder, new() where TChildEntity : IdHolder, new();
        /// <summary>
        /// Takes a sequence but returns one TEntity, and needs only a parameterless constructor,
        /// not IdHolder.
        /// </summary>
        Task<TEntity> BatchSave<TEntity>(IEnumerable<TEntity> entity) where TEntity : new();
    }
}
