// Stand-in for the ReactiveUI.Fody weaver: weaves [Reactive] setters and [ObservableAsProperty] getters of ReactiveObject subclasses.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace ReactiveUI.Fody
{
    public sealed class ModuleWeaver : BaseModuleWeaver
    {
        private const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";
        private const string ObservableAsPropertyAttributeName = "ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute";

        private MethodReference _raiseAndSetIfChanged;
        private TypeReference _helperType;
        private MethodReference _helperValue;

        public override bool ShouldCleanReference => false;

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield return "netstandard";
            yield return "mscorlib";
            yield return "ReactiveUI";
        }

        public override void Execute()
        {
            var extensions = FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions");
            _raiseAndSetIfChanged = ModuleDefinition.ImportReference(extensions.Methods.Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4));
            var helper = FindTypeDefinition("ReactiveUI.ObservableAsPropertyHelper`1");
            _helperType = ModuleDefinition.ImportReference(helper);
            _helperValue = ModuleDefinition.ImportReference(helper.Properties.Single(p => p.Name == "Value").GetMethod);

            foreach (var type in ModuleDefinition.GetTypes().ToList())
            {
                foreach (var property in type.Properties.ToList())
                {
                    var reactive = HasAttribute(property, ReactiveAttributeName);
                    var observable = HasAttribute(property, ObservableAsPropertyAttributeName)
                        || (property.GetMethod != null && HasAttribute(property.GetMethod, ObservableAsPropertyAttributeName));
                    if (!reactive && !observable)
                    {
                        continue;
                    }

                    if (!property.HasThis || !IsReactiveObject(type))
                    {
                        WriteWarning($"{type.FullName}.{property.Name}: not an instance property of a ReactiveObject, left as it is.");
                        continue;
                    }

                    if (reactive)
                    {
                        WeaveReactive(type, property);
                    }
                    else
                    {
                        WeaveObservableAsProperty(type, property);
                    }
                }
            }
        }

        private void WeaveReactive(TypeDefinition type, PropertyDefinition property)
        {
            var backingField = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
            if (property.SetMethod == null || backingField == null)
            {
                return;
            }

            var self = SelfReference(type);
            var raise = new GenericInstanceMethod(_raiseAndSetIfChanged);
            raise.GenericArguments.Add(self);
            raise.GenericArguments.Add(property.PropertyType);

            var setter = property.SetMethod;
            setter.Body.Instructions.Clear();
            setter.Body.Variables.Clear();
            setter.Body.ExceptionHandlers.Clear();
            setter.DebugInformation.SequencePoints.Clear();
            setter.DebugInformation.Scope = null;
            var il = setter.Body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, FieldReference(backingField, self));
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, raise);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
        }

        private void WeaveObservableAsProperty(TypeDefinition type, PropertyDefinition property)
        {
            var getter = property.GetMethod;
            if (getter == null || !getter.HasBody)
            {
                return;
            }

            var fieldType = new GenericInstanceType(_helperType);
            fieldType.GenericArguments.Add(property.PropertyType);
            var field = new FieldDefinition("$" + property.Name, FieldAttributes.Private, fieldType);
            type.Fields.Add(field);

            var value = new MethodReference(_helperValue.Name, _helperValue.ReturnType, fieldType) { HasThis = true };
            var fieldReference = FieldReference(field, SelfReference(type));
            var original = getter.Body.Instructions[0];
            var il = getter.Body.GetILProcessor();
            var prefix = new[]
            {
                il.Create(OpCodes.Ldarg_0),
                il.Create(OpCodes.Ldfld, fieldReference),
                il.Create(OpCodes.Brfalse, original),
                il.Create(OpCodes.Ldarg_0),
                il.Create(OpCodes.Ldfld, fieldReference),
                il.Create(OpCodes.Callvirt, value),
                il.Create(OpCodes.Ret),
            };
            for (var i = prefix.Length - 1; i >= 0; i--)
            {
                il.InsertBefore(getter.Body.Instructions[0], prefix[i]);
            }
        }

        private static bool HasAttribute(ICustomAttributeProvider provider, string name)
        {
            return provider.CustomAttributes.Any(a => a.AttributeType.FullName == name);
        }

        private static bool IsReactiveObject(TypeDefinition type)
        {
            while (type != null)
            {
                if (type.Interfaces.Any(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject"))
                {
                    return true;
                }

                try
                {
                    type = type.BaseType?.Resolve();
                }
                catch (AssemblyResolutionException)
                {
                    return false;
                }
            }

            return false;
        }

        private static TypeReference SelfReference(TypeDefinition type)
        {
            if (!type.HasGenericParameters)
            {
                return type;
            }

            var self = new GenericInstanceType(type);
            foreach (var parameter in type.GenericParameters)
            {
                self.GenericArguments.Add(parameter);
            }

            return self;
        }

        private static FieldReference FieldReference(FieldDefinition field, TypeReference self)
        {
            return self == field.DeclaringType ? field : new FieldReference(field.Name, field.FieldType, self);
        }
    }
}
