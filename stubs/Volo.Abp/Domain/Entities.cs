// Stand-in for Volo.Abp.Ddd.Domain's entity base and the creator audit field (not served here).
using System;

namespace Volo.Abp.Domain.Entities
{
    public abstract class Entity<TKey>
    {
        protected Entity()
        {
        }

        protected Entity(TKey id)
        {
            Id = id;
        }

        public virtual TKey Id { get; protected set; }
    }
}

namespace Volo.Abp.Auditing
{
    public interface IMayHaveCreator
    {
        Guid? CreatorId { get; set; }
    }
}
