// Stand-in for Prism.Core (Prism 8): module catalog, manager and initializer.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Ioc;

namespace Prism.Modularity
{
    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }

    public enum ModuleState
    {
        NotStarted,
        LoadingTypes,
        ReadyForInitialization,
        Initializing,
        Initialized
    }

    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public interface IModuleInfo
    {
        string ModuleName { get; set; }

        string ModuleType { get; set; }

        Collection<string> DependsOn { get; set; }

        InitializationMode InitializationMode { get; set; }

        ModuleState State { get; set; }
    }

    public class ModuleInfo : IModuleInfo
    {
        public ModuleInfo()
        {
        }

        public ModuleInfo(string name, string type, params string[] dependsOn)
        {
            ModuleName = name;
            ModuleType = type;
            DependsOn = new Collection<string>((dependsOn ?? Array.Empty<string>()).ToList());
        }

        public string ModuleName { get; set; }

        public string ModuleType { get; set; }

        public Collection<string> DependsOn { get; set; } = new Collection<string>();

        public InitializationMode InitializationMode { get; set; }

        public ModuleState State { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<IModuleInfo> Modules { get; }

        IModuleCatalog AddModule(IModuleInfo moduleInfo);

        void Initialize();
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<IModuleInfo> _modules = new List<IModuleInfo>();

        public IEnumerable<IModuleInfo> Modules => _modules;

        /// <summary>
        /// This stub checks for a duplicate name at add time: an entry with the same type is
        /// silently kept once, and one with a different type throws ModularityException. Prism's
        /// AddModule accepts duplicates and throws DuplicateModuleException when the catalog is
        /// validated during Initialize.
        /// </summary>
        public IModuleCatalog AddModule(IModuleInfo moduleInfo)
        {
            IModuleInfo existing = _modules.FirstOrDefault(m => m.ModuleName == moduleInfo.ModuleName);
            if (existing != null)
            {
                return existing.ModuleType == moduleInfo.ModuleType
                    ? this
                    : throw new ModularityException($"A module named {moduleInfo.ModuleName} is already in the catalog.");
            }

            _modules.Add(moduleInfo);
            return this;
        }

        /// <summary>
        /// Checks only that each dependency is in the catalog, whereas Prism's Initialize also
        /// rejects cyclic dependencies, which this stub detects only when Load walks them.
        /// </summary>
        public void Initialize()
        {
            foreach (IModuleInfo module in _modules)
            {
                foreach (string dependency in module.DependsOn.Where(d => _modules.All(m => m.ModuleName != d)))
                {
                    throw new ModularityException($"Module {module.ModuleName} depends on {dependency}, which is not in the catalog.");
                }
            }
        }
    }

    public interface IModuleInitializer
    {
        void Initialize(IModuleInfo moduleInfo);
    }

    public class ModuleInitializer : IModuleInitializer
    {
        private readonly IContainerExtension _containerExtension;

        public ModuleInitializer(IContainerExtension containerExtension)
        {
            _containerExtension = containerExtension;
        }

        public void Initialize(IModuleInfo moduleInfo)
        {
            Type type = Type.GetType(moduleInfo.ModuleType, true);
            var module = (IModule)_containerExtension.Resolve(type);
            module.RegisterTypes(_containerExtension);
            module.OnInitialized(_containerExtension);
        }
    }

    public interface IModuleManager
    {
        IEnumerable<IModuleInfo> Modules { get; }

        void Run();

        void LoadModule(string moduleName);
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleInitializer _moduleInitializer;
        private readonly IModuleCatalog _moduleCatalog;

        public ModuleManager(IModuleInitializer moduleInitializer, IModuleCatalog moduleCatalog)
        {
            _moduleInitializer = moduleInitializer;
            _moduleCatalog = moduleCatalog;
        }

        public IEnumerable<IModuleInfo> Modules => _moduleCatalog.Modules;

        public void Run()
        {
            _moduleCatalog.Initialize();
            foreach (IModuleInfo module in _moduleCatalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable).ToList())
            {
                Load(module, new Stack<string>());
            }
        }

        public void LoadModule(string moduleName)
        {
            // For an unknown name this stub throws the base ModularityException, where Prism
            // throws ModuleNotFoundException.
            IModuleInfo module = _moduleCatalog.Modules.FirstOrDefault(m => m.ModuleName == moduleName)
                ?? throw new ModularityException($"Module {moduleName} is not in the catalog.");
            Load(module, new Stack<string>());
        }

        private void Load(IModuleInfo module, Stack<string> path)
        {
            if (module.State == ModuleState.Initialized || module.State == ModuleState.Initializing)
            {
                return;
            }

            if (path.Contains(module.ModuleName))
            {
                throw new ModularityException($"Cyclic module dependency at {module.ModuleName}.");
            }

            path.Push(module.ModuleName);
            foreach (string dependency in module.DependsOn)
            {
                Load(_moduleCatalog.Modules.First(m => m.ModuleName == dependency), path);
            }

            path.Pop();
            module.State = ModuleState.Initializing;
            try
            {
                _moduleInitializer.Initialize(module);
                module.State = ModuleState.Initialized;
            }
            catch (Exception exception)
            {
                module.State = ModuleState.ReadyForInitialization;
                throw new ModularityException($"Module {module.ModuleName} failed to initialize: {exception.Message}", exception);
            }
        }
    }

    public static class IModuleManagerExtensions
    {
        public static ModuleState GetModuleState(this IModuleManager manager, string moduleName)
        {
            return manager.Modules.FirstOrDefault(m => m.ModuleName == moduleName)?.State
                ?? throw new ModularityException($"Module {moduleName} is not in the catalog.");
        }
    }

    public class ModularityException : Exception
    {
        public ModularityException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
