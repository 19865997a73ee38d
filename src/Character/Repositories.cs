/*
 * Repository contracts for the four character-module entities, all keyed by Guid through ABP's
 * IRepository; they add no members.
 */
using System;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.AICharacter.Character;

public interface ICharactersRepository : IRepository<Characters, Guid>
{
}

public interface ICharacterSettingsRepository : IRepository<CharacterSettings, Guid>
{
}

public interface ICharacterCategoriesRepository : IRepository<CharacterCategories, Guid>
{
}

public interface ITimbresRepository : IRepository<Timbres, Guid>
{
}
