/*
 * Admin is an alias of Server, so both share value 0.
 */
namespace QuaviNia.XTime.AICharacter.Enum.Characters;

/// <summary>
/// 角色类型：系统角色（管理员创建）或用户角色
/// </summary>
public enum CharacterType
{
    Server = 0,
    Client = 1,
    Admin = Server
}
