using Volo.Abp;

namespace QuaviNia.XTime.AICharacter.Exceptions;

/// <summary>
/// 其他用户创建的角色不能使用
/// </summary>
public class CharacterCantUseErrorException(string name)
    : BusinessException("AICharacter:CharacterCantUse", $"{name} names another user's character.");
