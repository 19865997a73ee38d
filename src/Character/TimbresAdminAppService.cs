/*
 * Admin service for Timbres records: it reads one record by id, lists a filtered page, creates,
 * updates and deletes. Create and update go through TimbresManager to build or change the entity,
 * then through ITimbresRepository to save it, and ObjectMapper turns the result into a DTO. The
 * paged list also reads ThirdPartyAppConfigs so each row carries its config's id and title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.AICharacter.Character.Admin.Dtos;
using QuaviNia.XTime.AICharacter.Character.Manager;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Exceptions;

namespace QuaviNia.XTime.AICharacter.Character
{
    public class TimbresAdminAppService : AICharacterAppService
        , ITimbresAdminAppService
    {
        private readonly ITimbresRepository _timbresRepository;
        private readonly IThirdPartyAppConfigsRepository _thirdPartyAppConfigsRepository;
        private readonly TimbresManager _timbresManager;
        public TimbresAdminAppService(
            ITimbresRepository timbresRepository,
            IThirdPartyAppConfigsRepository thirdPartyAppConfigsRepository,
            TimbresManager timbresManager)
        {
            _timbresRepository = timbresRepository;
            _thirdPartyAppConfigsRepository = thirdPartyAppConfigsRepository;
            _timbresManager = timbresManager;
        }
        public virtual async Task<TimbresDto> GetAsync(Guid id)
        {
            Timbres model = await _timbresRepository
                .FirstOrDefaultAsync(x => x.Id == id)
                .ConfigureAwait(false);
            // A missing id throws DataNotExistsErrorException rather than returning null.
            if (model == null)
            {
                throw new DataNotExistsErrorException(nameof(model));
            }
            return ObjectMapper.Map<Timbres, TimbresDto>(model);
        }
        public virtual async Task<PagedResultDto<TimbresPageResponseDto>> GetPageAsync(TimbresPageRequestDto input)
        {
            // The page request becomes ABP's skip/take request: PageSize is the MaxResultCount, so
            // PageBy below takes at most that many rows after skipping GetSkipCount() rows.
            PagedAndSortedResultRequestDto requestDto = new PagedAndSortedResultRequestDto();
            requestDto.MaxResultCount = input.PageSize;
            requestDto.SkipCount = input.GetSkipCount();
            IQueryable<Timbres> timbreQueryable = await _timbresRepository.GetQueryableAsync().ConfigureAwait(false);
            // ChannelId is always filtered. Each WhereIf adds its condition only when that
            // optional field is set, and Keyword matches any part of Title. Higher Sort comes
            // first, so Sort 10 is listed before Sort 5.
            IOrderedQueryable<Timbres> query = timbreQueryable
                .Where(x => x.ChannelId == input.ChannelId)
                .WhereIf(input.IsDefault.HasValue, x => x.IsDefault == input.IsDefault)
                .WhereIf(input.Status.HasValue, s => s.Status == input.Status)
                .WhereIf(input.ThirdPartyAppConfigId.HasValue, s => s.ThirdPartyAppConfigId == input.ThirdPartyAppConfigId)
                .WhereIf(!string.IsNullOrEmpty(input.Keyword), s => s.Title.Contains(input.Keyword))
                .OrderByDescending(x => x.Sort);
            // The count covers every filtered match, not just this page. A count of zero returns
            // at once, before any page query.
            long count = query.Count();
            if (count == 0)
            {
                return new PagedResultDto<TimbresPageResponseDto>
                    (
                     count,
                     new List<TimbresPageResponseDto>()
                    );
            }
            List<TimbresPageResponseDto> dtos = new List<TimbresPageResponseDto>();
            List<Timbres> timbres = query.PageBy(requestDto).ToList();
            // A page past the end returns no rows while count is still positive, so an empty list
            // goes back with the real total.
            if (timbres.Count == 0)
            {
                return new PagedResultDto<TimbresPageResponseDto>(count, dtos);
            }
            // Configs are loaded in one query for the first row's SiteId and then matched to rows
            // in memory.
            Guid siteId = timbres[0].SiteId;
            List<ThirdPartyAppConfigs> thirdpartyAppConfigs = await _thirdPartyAppConfigsRepository
                .GetListAsync(x => x.SiteId == siteId)
                .ConfigureAwait(false);
            timbres.ForEach(x =>
            {
                // A row with no matching config still gets a ThirdPartyAppConfig, with Id
                // Guid.Empty and a null Title.
                ThirdPartyAppConfigs? thirdpartyAppConfig = thirdpartyAppConfigs.FirstOrDefault(s => s.Id == x.ThirdPartyAppConfigId);
                dtos.Add(new TimbresPageResponseDto
                {
                    Demo = x.Demo,
                    Id = x.Id,
                    IsDefault = x.IsDefault,
                    Sort = x.Sort,
                    Status = x.Status,
                    ThirdPartyTimbresCode = x.ThirdPartyTimbresCode,
                    Title = x.Title,
                   ThirdPartyAppConfig=new TimbresPageResponseThirdPartyAppConfig
                   {
                        Id = thirdpartyAppConfig==null?Guid.Empty:thirdpartyAppConfig.Id,
                        Title=thirdpartyAppConfig?.Title
                   }
                });
            });
            return new PagedResultDto<TimbresPageResponseDto>
                (
                 count,
                 dtos
                );
        }
        public virtual async Task<TimbresCreateResponseDto> InsertAsync(TimbresCreateDto input)
        {
            // The manager builds the entity. The insert passes autoSave true, so the save happens
            // before the entity is mapped.
            Timbres model = await _timbresManager.CreateAsync(
                input.ChannelId,
                input.ThirdPartyAppConfigId,
                input.ThirdPartyTimbresCode,
                input.Title,
                input.Synopsis,
                input.Demo,
                input.Status,
                input.IsDefault,
                input.Sort)
                .ConfigureAwait(false);
            model = await _timbresRepository.InsertAsync(model, true).ConfigureAwait(false);
            return ObjectMapper.Map<Timbres, TimbresCreateResponseDto>(model);
        }
        public virtual async Task<TimbresCreateResponseDto> UpdateAsync(Guid id, TimbresUpdateDto input)
        {
            Timbres model = await _timbresRepository
                .FirstOrDefaultAsync(x => x.Id == id)
                .ConfigureAwait(false);
            if (model == null)
            {
                throw new DataNotExistsErrorException(nameof(id));
            }
            // The manager applies the new values to the loaded entity. ChannelId is not passed, so
            // the record keeps its channel.
            model = await _timbresManager.UpdateAsync(
                model,
                input.ThirdPartyAppConfigId,
                input.ThirdPartyTimbresCode,
                input.Title,
                input.Synopsis,
                input.Demo,
                input.Status,
                input.IsDefault,
                input.Sort)
                .ConfigureAwait(false);
            model = await _timbresRepository.UpdateAsync(model).ConfigureAwait(false);
            return ObjectMapper.Map<Timbres, TimbresCreateResponseDto>(model);
        }
        public virtual async Task DeleteAsync(Guid id)
        {
            // Deletion goes straight to the repository by id, with no existence check here.
            await _timbresRepository.DeleteAsync(id).ConfigureAwait(false);
        }
    }
}
