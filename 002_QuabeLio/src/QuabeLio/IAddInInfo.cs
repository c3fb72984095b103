/*
 * Gives the add-in's version, which AddInUpdater sends when it checks for updates.
 */
using System;

namespace QuabeLio
{
    public interface IAddInInfo
    {
        Version AssemblyVersion { get; }
    }
}
