// Stand-in for System.Windows.Interactivity.Behavior and Behavior<T> (Blend SDK): an object added
// to Interaction.GetBehaviors(element) is attached to that element and told so through
// OnAttached/OnDetaching.
namespace System.Windows.Interactivity
{
    public abstract class Behavior : Freezable, IAttachedObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
