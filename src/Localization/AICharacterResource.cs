/*
 * An empty class; it holds no state and no members.
 */
namespace QuaviNia.XTime.AICharacter.Localization;

public class AICharacterResource
{
}
