// Stands in for the Visual Studio project system (CPS) API, Microsoft.VisualStudio.ProjectSystem, which no served
// package holds: only the members that PriveLix.VS calls (CPSProjectChangeHintReceiver). In Visual Studio the
// project system exports and fills these through MEF. Compiled into PriveLix.VS.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Threading;

namespace Microsoft.VisualStudio.ProjectSystem
{
    /// <summary>A project as loaded, before any configuration.</summary>
    public class UnconfiguredProject
    {
    }

    public interface IProjectThreadingService
    {
        JoinableTaskFactory JoinableTaskFactory { get; }
    }

    public static class ProjectThreadingServiceExtensions
    {
        public static JoinableTaskFactory.MainThreadAwaitable SwitchToUIThread(this IProjectThreadingService threadingService)
        {
            return threadingService.JoinableTaskFactory.SwitchToMainThreadAsync();
        }
    }

    /// <summary>A change the project is about to make or has made.</summary>
    public interface IProjectChangeHint
    {
    }

    /// <summary>A change to files or folders of the project.</summary>
    public interface IProjectChangeFileHint : IProjectChangeHint
    {
        IImmutableSet<string> Files { get; }
        bool ChangeAlreadyOccurred { get; }
    }

    /// <summary>Receives the project's change hints of the kinds named by ProjectChangeHintKindAttribute.</summary>
    public interface IProjectChangeHintReceiver
    {
        Task HintingAsync(IProjectChangeHint hint);
        Task HintedAsync(IImmutableDictionary<Guid, IImmutableSet<IProjectChangeHint>> hints);
    }

    /// <summary>The hint kinds of files and folders added to a project.</summary>
    public static class ProjectChangeFileSystemEntityHint
    {
        public static readonly Guid AddedFile = new Guid("56398150-2B44-4C11-8313-2BDC53566FD2");
        public static readonly Guid AddedFolder = new Guid("773118B4-FE9C-4FF2-8677-AA0CE96003ED");
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProjectChangeHintKindAttribute : Attribute
    {
        public ProjectChangeHintKindAttribute(string hintKind)
        {
            HintKind = hintKind;
        }

        public string HintKind { get; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class AppliesToAttribute : Attribute
    {
        public AppliesToAttribute(string appliesTo)
        {
            AppliesTo = appliesTo;
        }

        public string AppliesTo { get; }
    }

    /// <summary>The exports of T that MEF imports for a project, in the order they were added.</summary>
    public class OrderPrecedenceImportCollection<T> : Collection<Lazy<T>>
    {
        public OrderPrecedenceImportCollection(UnconfiguredProject unconfiguredProject = null)
        {
            UnconfiguredProject = unconfiguredProject;
        }

        public UnconfiguredProject UnconfiguredProject { get; }
    }
}
