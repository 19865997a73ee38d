/*
 * Client-side paged listing of Timbres for one channel: it filters only by ChannelId, orders by
 * Sort descending, counts the matches, then loads one page and maps it with ObjectMapper. Unlike
 * the admin listing, it adds no optional filters and no third-party config data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.AICharacter.Character.App.Dtos;
using QuaviNia.XTime.AICharacter.Character.Manager;
using QuaviNia.XTime.Site.Common;

namespace QuaviNia.XTime.AICharacter.Character
{
    public class TimbresAppService : AICharacterAppService
        , ITimbresAppService
    {
        private readonly ITimbresRepository _timbresRepository;
        public TimbresAppService(
            ITimbresRepository timbresRepository)
        {
            _timbresRepository = timbresRepository;
        }
       
        public virtual async Task<PagedResultDto<TimbresPageResponseDto>> GetPageAsync(TimbresPageRequestDto input)
        {
            PagedAndSortedResultRequestDto requestDto = new PagedAndSortedResultRequestDto();
            requestDto.MaxResultCount = input.PageSize;
            requestDto.SkipCount = input.GetSkipCount();
            IQueryable<Timbres> timbreQueryable = await _timbresRepository.GetQueryableAsync().ConfigureAwait(false);
            IOrderedQueryable<Timbres> query = timbreQueryable.Where(x => x.ChannelId == input.ChannelId).OrderByDescending(x => x.Sort);
            // The count covers every record in the channel before paging. A count of zero returns
            // an empty page without loading rows.
            long count = query.Count();
            if (count == 0)
            {
                return new PagedResultDto<TimbresPageResponseDto>
                    (
                     count,
                     new List<TimbresPageResponseDto>()
                    );
            }
            List<Timbres> timbres = query.PageBy(requestDto).ToList();
            // The whole page is mapped in one call, so the DTO fields depend on the configured
            // Timbres mapping.
            List<TimbresPageResponseDto> dtos = ObjectMapper.Map<List<Timbres>, List<TimbresPageResponseDto>>(timbres);
            return new PagedResultDto<TimbresPageResponseDto>
                (
                 count,
                 dtos
                );
        }
    }
}
