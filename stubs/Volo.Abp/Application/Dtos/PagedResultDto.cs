// Stand-in for Volo.Abp.Ddd.Application.Contracts' paging DTOs (not served here).
using System.Collections.Generic;

namespace Volo.Abp.Application.Dtos
{
    public class PagedResultDto<T>
    {
        public PagedResultDto()
        {
        }

        public PagedResultDto(long totalCount, IReadOnlyList<T> items)
        {
            TotalCount = totalCount;
            Items = items;
        }

        public long TotalCount { get; set; }

        public IReadOnlyList<T> Items { get; set; } = new List<T>();
    }

    /// <summary>
    /// Unlike ABP's class, this one has no Sorting property and no limit on MaxResultCount.
    /// </summary>
    public class PagedAndSortedResultRequestDto
    {
        public int SkipCount { get; set; }

        public int MaxResultCount { get; set; } = 10;
    }
}

namespace System.Linq
{
    public static class AbpPagedResultRequestExtensions
    {
        public static IQueryable<T> PageBy<T>(this IQueryable<T> query, Volo.Abp.Application.Dtos.PagedAndSortedResultRequestDto request)
        {
            return query.PageBy(request.SkipCount, request.MaxResultCount);
        }
    }
}
