// Stand-in for Volo.Abp.Ddd.Domain's repository interface (not served here): the members that the
// services call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories;

/// <summary>
/// Unlike ABP, no method takes a CancellationToken, and entities must derive from
/// Entity&lt;TKey&gt;.
/// </summary>
public interface IRepository<TEntity, TKey> where TEntity : Entity<TKey>
{
    Task<IQueryable<TEntity>> GetQueryableAsync();

    Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate);

    Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate);

    Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false);

    Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false);

    Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false);

    Task DeleteAsync(Expression<Func<TEntity, bool>> predicate, bool autoSave = false);

    Task DeleteAsync(TKey id, bool autoSave = false);

    Task DeleteDirectAsync(Expression<Func<TEntity, bool>> predicate);
}
