/*
 * Application service that receives an ICharacterCategoriesRepository through its constructor and
 * keeps it for its category operations.
 */
using QuaviNia.XTime.AICharacter.Character;

namespace QuaviNia.XTime.AICharacter.Character;

public class CharacterCategoriesAppService : AICharacterAppService, ICharacterCategoriesAppService
{
    private readonly ICharacterCategoriesRepository _repository;
    public CharacterCategoriesAppService(ICharacterCategoriesRepository repository)
    {
        _repository = repository;
    }
}
