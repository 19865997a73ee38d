/*
 * Concrete EF Core repositories, one per entity. Each passes the shared context and current user
 * to ABP's EfCoreRepository base and implements the matching domain interface, so managers and
 * services depend only on the interface.
 */
using System;
using QuaviNia.XTime.AICharacter.Character;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Site;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Users;

namespace QuaviNia.XTime.AICharacter.EntityFrameworkCore;

public class CharactersRepository(AICharacterDbContext dbContext, ICurrentUser currentUser)
    : EfCoreRepository<AICharacterDbContext, Characters, Guid>(dbContext, currentUser), ICharactersRepository;

/// <summary>
/// CharacterSettingsManager reads characters through CharactersRepository and saves settings
/// through this one.
/// </summary>
public class CharacterSettingsRepository(AICharacterDbContext dbContext, ICurrentUser currentUser)
    : EfCoreRepository<AICharacterDbContext, CharacterSettings, Guid>(dbContext, currentUser), ICharacterSettingsRepository;

public class CharacterCategoriesRepository(AICharacterDbContext dbContext, ICurrentUser currentUser)
    : EfCoreRepository<AICharacterDbContext, CharacterCategories, Guid>(dbContext, currentUser), ICharacterCategoriesRepository;

public class TimbresRepository(AICharacterDbContext dbContext, ICurrentUser currentUser)
    : EfCoreRepository<AICharacterDbContext, Timbres, Guid>(dbContext, currentUser), ITimbresRepository;

/// <summary>
/// This repository serves both TimbresManager's config lookup and
/// ThirdPartyAppConfigsAdminAppService.
/// </summary>
public class ThirdPartyAppConfigsRepository(AICharacterDbContext dbContext, ICurrentUser currentUser)
    : EfCoreRepository<AICharacterDbContext, ThirdPartyAppConfigs, Guid>(dbContext, currentUser), IThirdPartyAppConfigsRepository;

public class ChannelsRepository(AICharacterDbContext dbContext, ICurrentUser currentUser)
    : EfCoreRepository<AICharacterDbContext, Channels, Guid>(dbContext, currentUser), IChannelsRepository;
