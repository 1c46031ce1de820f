// Stands in for System.Windows.Interactivity (Blend SDK, not served): just the behaviour base and the
// attached Interaction.Behaviors collection that the parts' own behaviours and their XAML use.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Base of a behaviour: it is attached to one object and hooks that object's events in OnAttached.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        private DependencyObject associatedObject;

        protected DependencyObject AssociatedObjectBase { get { return associatedObject; } }

        public void Attach(DependencyObject dependencyObject)
        {
            associatedObject = dependencyObject;
            OnAttached();
        }

        protected virtual void OnAttached() { }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get { return (T)AssociatedObjectBase; } }
    }

    /// <summary>
    /// The behaviours of one object; each one added is attached to that object.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (Behavior behavior in e.NewItems) behavior.Attach(this.owner);
            };
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
