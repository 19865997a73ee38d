// Stand-in for ABP's sign-in (Volo.Abp.Users' ICurrentUser; not served here). There is no real
// sign-in: the signed-in user is the one whose id the setting CurrentUser:Id names.
using System;
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Users;

public interface ICurrentUser
{
    Guid? Id { get; }
}

public class CurrentUser(IConfiguration configuration) : ICurrentUser, ITransientDependency
{
    public Guid? Id => Guid.TryParse(configuration["CurrentUser:Id"], out var id) ? id : null;
}
