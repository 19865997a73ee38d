/*
 * Raises an ABP business error, code Site:DataNotExists, naming the missing item.
 */
using Volo.Abp;

namespace QuaviNia.XTime.Site.Exceptions;

public class DataNotExistsErrorException(string name)
    : BusinessException("Site:DataNotExists", $"{name} does not exist.");
