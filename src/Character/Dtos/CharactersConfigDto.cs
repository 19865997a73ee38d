using System.Collections.Generic;

namespace QuaviNia.XTime.AICharacter.Character.Dtos;

/// <summary>
/// 角色配置：调用方提交的配置原样保存并返回
/// </summary>
public class CharactersConfigDto : Dictionary<string, object>
{
}
