// Example host. The back end's real host is an ABP web host that no registry serves here; this
// program does that host's part and no more: it boots the module, signs in the user that the
// setting CurrentUser:Id names (the sign-in stand-in), starts the Baidu speech stand-in when
// SpeechStandIn:Enabled is true, and calls one service method:
//   <service interface> <method or method(ParameterType,...)> [json argument ...]
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BaiduSpeech;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaviNia.XTime.AICharacter;
using QuaviNia.XTime.AICharacter.Host;
using Volo.Abp;

if (args.Length < 2)
{
    Console.Error.WriteLine("usage: <service interface> <method> [json argument ...]");
    return 2;
}
using var application = await AbpApplicationFactory.CreateAsync<HostModule>(options =>
    options.Configuration.BasePath = AppContext.BaseDirectory);
await application.InitializeAsync();
if (application.ServiceProvider.GetRequiredService<IConfiguration>().GetValue<bool>("SpeechStandIn:Enabled"))
{
    BaiduSpeechStandIn.Start();
}
using var scope = application.ServiceProvider.CreateScope();
try
{
    var serviceType = typeof(AICharacterApplicationModule).Assembly.GetTypes()
        .Single(t => t.IsInterface && t.Name == args[0]);
    var method = serviceType.GetMethods().Single(m => m.Name == args[1] ||
        $"{m.Name}({string.Join(",", m.GetParameters().Select(p => p.ParameterType.Name))})" == args[1]);
    var arguments = method.GetParameters().Select((p, i) => ParseArgument(args.ElementAtOrDefault(i + 2), p.ParameterType)).ToArray();
    var task = (Task)method.Invoke(scope.ServiceProvider.GetRequiredService(serviceType), arguments);
    await task;
    var result = method.ReturnType.IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : "done";
    Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
    return 0;
}
catch (Exception exception)
{
    var error = exception is TargetInvocationException { InnerException: not null } ? exception.InnerException : exception;
    Console.Error.WriteLine($"{error.GetType().Name} {(error as BusinessException)?.Code}: {error.Message}");
    return 1;
}

static object ParseArgument(string argument, Type type)
{
    if (argument == null)
    {
        return null;
    }
    try
    {
        return JToken.Parse(argument).ToObject(type);
    }
    catch (JsonReaderException)
    {
        return new JValue(argument).ToObject(type);
    }
}
