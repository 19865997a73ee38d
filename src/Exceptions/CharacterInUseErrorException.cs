using Volo.Abp;

namespace QuaviNia.XTime.AICharacter.Exceptions;

/// <summary>
/// 当前角色已配置，请先删除配置信息
/// </summary>
public class CharacterInUseErrorException(string title)
    : BusinessException("AICharacter:CharacterInUse", $"Character {title} is used by a setting; delete the setting first.");
