// Stand-in for the rest of the Peppermint data-binding asset (ComponentGetter itself is the game's):
// bindable objects that raise property changes, observable lists, commands, and bindings that find
// their data context up the transform parents. Not Peppermint's code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    /// <summary>A MonoBehaviour that is its own data context, as the game's view models are.</summary>
    public class BindableMonoBehaviour : MonoBehaviour, INotifyPropertyChanged, IDataContext
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public object Source => this;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    public interface IDataContext
    {
        object Source { get; }
    }

    public class ObservableList<T> : ObservableCollection<T>
    {
    }

    public interface ICommand
    {
        bool CanExecute();
        void Execute();
    }

    public class DelegateCommand : ICommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute() => canExecute == null || canExecute();
        public void Execute() => execute();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BinderAttribute : Attribute
    {
    }

    public class Binding
    {
        public enum BindingMode { OneWay, TwoWay, OneWayToSource }
        public enum ConversionMode { None, Automatic }
        [Flags] public enum ControlFlags { None = 0, ResetSourceValue = 1 }

        readonly string sourcePath, targetPath;
        readonly object target;
        readonly BindingMode mode;
        ControlFlags flags;
        object source;

        public Binding(string sourcePath, object target, string targetPath, BindingMode mode, ConversionMode conversionMode)
        {
            this.sourcePath = sourcePath;
            this.target = target;
            this.targetPath = targetPath;
            this.mode = mode;
        }

        public void SetFlags(ControlFlags flags) => this.flags |= flags;

        static void Write(object obj, string path, object value)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var property = obj.GetType().GetProperty(path, all);
            if (property != null) property.SetValue(obj, value);
            else obj.GetType().GetField(path, all).SetValue(obj, value);
        }

        /// <summary>
        /// Only OneWayToSource writes anything, and only once, when the binding is bound; the
        /// conversion mode is never kept. This stub does not listen for property changes, so a
        /// OneWay or TwoWay binding never copies values between source and target, unlike
        /// Peppermint's bindings.
        /// </summary>
        internal void Bind(object source)
        {
            this.source = source;
            if (mode == BindingMode.OneWayToSource) Write(source, sourcePath, target.GetType().GetProperty(targetPath).GetValue(target));
        }

        internal void Unbind()
        {
            if (source != null && (flags & ControlFlags.ResetSourceValue) != 0) Write(source, sourcePath, null);
            source = null;
        }
    }

    public static class BindingUtility
    {
        /// <summary>Binds to the nearest data context on the transform or its parents.</summary>
        public static void AddBinding(Binding binding, Transform transform, out IDataContext dataContext)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var c in t.gameObject.GetComponents())
                {
                    if (c is IDataContext context)
                    {
                        dataContext = context;
                        binding.Bind(context.Source);
                        return;
                    }
                }
            }
            dataContext = null;
            Debug.LogError("no data context for binding on " + transform.name);
        }

        public static void RemoveBinding(Binding binding, IDataContext dataContext) => binding?.Unbind();
    }
}
