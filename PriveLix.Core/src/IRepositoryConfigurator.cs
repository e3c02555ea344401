/*
 * Declares a tool that reports whether it is installed and runs with or without a URL.
 */
using System;

namespace PriveLix.Core
{
    public interface IRepositoryConfigurator
    {
        bool IsInstalled { get; }

        void Run();
        void Run(String url);
    }
}
