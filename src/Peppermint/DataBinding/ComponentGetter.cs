/*
 * Pushes a component reference into a data context. On Start it binds the target set in the
 * inspector, exposed as the Target property, to the source at path in one-way-to-source mode, and
 * on destroy it removes that binding from the context recorded when the binding was added.
 */
using UnityEngine;

namespace Peppermint.DataBinding
{
    [Binder]
    [AddComponentMenu("Peppermint/Data Binding/Binder/Getter/Component Getter")]
    public class ComponentGetter : MonoBehaviour
    {
        public string path;
        public Component target;
        public Component Target { get { return target; } }

        private Binding binding;
        private IDataContext dataContext;

        void Start()
        {
            if (target == null)
            {
                Debug.LogError("target is null", gameObject);
                return;
            }

            CreateBinding();
        }

        void OnDestroy()
        {
            BindingUtility.RemoveBinding(binding, dataContext);
        }

        private void CreateBinding()
        {
            // The string "Target" must match the property name above.
            binding = new Binding(path, this, "Target", Binding.BindingMode.OneWayToSource, Binding.ConversionMode.None);
            binding.SetFlags(Binding.ControlFlags.ResetSourceValue);
            BindingUtility.AddBinding(binding, transform, out dataContext);
        }
    }
}
