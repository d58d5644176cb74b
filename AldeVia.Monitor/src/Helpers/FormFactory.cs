/*
 * Builds forms by resolving them from the dependency injection container. GetService returns null
 * rather than throwing when the type is not registered.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace AldeVia.Monitor.Helpers;

public class FormFactory
{
    private readonly IServiceProvider _serviceProvider;

    public FormFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public T Create<T>()
    {
        return _serviceProvider.GetService<T>();
    }
}
