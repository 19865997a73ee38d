/*
 * Paging input: page 3 with size 10 skips (3-1)*10 = 20 rows, and page 1 skips none.
 */
namespace QuaviNia.XTime.Dtos;

/// <summary>
/// 分页请求：PageIndex 从 1 开始
/// </summary>
public class PageRequestDto
{
    public int PageIndex { get; set; } = 1;

    public int PageSize { get; set; } = 10;

    public string Keyword { get; set; }

    public int GetSkipCount() => (PageIndex - 1) * PageSize;
}
