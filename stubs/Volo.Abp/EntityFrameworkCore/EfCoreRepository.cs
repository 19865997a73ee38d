// Stand-in for Volo.Abp.EntityFrameworkCore's repository (not served here). Every write is saved
// at once, and an inserted entity that may have a creator gets the signed-in user's id, as ABP's
// auditing does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Auditing;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Users;

namespace Volo.Abp.EntityFrameworkCore;

public abstract class EfCoreRepository<TDbContext, TEntity, TKey>(TDbContext dbContext, ICurrentUser currentUser)
    : IRepository<TEntity, TKey>, ITransientDependency
    where TDbContext : DbContext
    where TEntity : Entity<TKey>
{
    protected DbSet<TEntity> DbSet => dbContext.Set<TEntity>();

    public Task<IQueryable<TEntity>> GetQueryableAsync() => Task.FromResult<IQueryable<TEntity>>(DbSet);

    public Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate) => DbSet.FirstOrDefaultAsync(predicate);

    public Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate) => DbSet.Where(predicate).ToListAsync();

    public async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false)
    {
        await InsertManyAsync(new[] { entity }).ConfigureAwait(false);
        return entity;
    }

    public async Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false)
    {
        foreach (var entity in entities)
        {
            if (entity is IMayHaveCreator creator && creator.CreatorId == null)
            {
                creator.CreatorId = currentUser.Id;
            }
            DbSet.Add(entity);
        }
        await dbContext.SaveChangesAsync().ConfigureAwait(false);
    }

    public async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false)
    {
        DbSet.Update(entity);
        await dbContext.SaveChangesAsync().ConfigureAwait(false);
        return entity;
    }

    public async Task DeleteAsync(Expression<Func<TEntity, bool>> predicate, bool autoSave = false)
    {
        // Rows are always removed outright, where ABP soft-deletes entities that implement
        // ISoftDelete.
        DbSet.RemoveRange(await GetListAsync(predicate).ConfigureAwait(false));
        await dbContext.SaveChangesAsync().ConfigureAwait(false);
    }

    public Task DeleteAsync(TKey id, bool autoSave = false) => DeleteAsync(e => e.Id.Equals(id), autoSave);

    public Task DeleteDirectAsync(Expression<Func<TEntity, bool>> predicate) => DbSet.Where(predicate).ExecuteDeleteAsync();
}
