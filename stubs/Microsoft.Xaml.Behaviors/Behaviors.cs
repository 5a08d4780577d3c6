// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, which is not served here. It holds only
// what ValleRen uses: Behavior<T> with AssociatedObject, OnAttached and OnDetaching, and the
// Interaction.Behaviors attached collection through which XAML attaches a behavior to an element.
using System.Collections;
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A Freezable, so that a behavior held in an element's collection takes that element's
    /// DataContext for its own bindings.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        internal abstract void Attach(DependencyObject associatedObject);

        internal abstract void Detach();
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; } = null!;

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        internal override void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = (T)associatedObject;
            OnAttached();
        }

        internal override void Detach()
        {
            OnDetaching();
            AssociatedObject = null!;
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
    }

    /// <summary>
    /// Attaches each behavior added to it to the element that owns the collection, and detaches
    /// each one removed.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (Behavior behavior in e.OldItems ?? (IList)Array.Empty<Behavior>())
            {
                behavior.Detach();
            }
            foreach (Behavior behavior in e.NewItems ?? (IList)Array.Empty<Behavior>())
            {
                behavior.Attach(owner);
            }
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection(owner);
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorCollectionProperty =
            DependencyProperty.RegisterAttached("BehaviorCollection", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>
        /// Creates the element's collection on first use, so XAML can add behaviors to it.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            if (element.GetValue(BehaviorCollectionProperty) is not BehaviorCollection behaviors)
            {
                behaviors = new BehaviorCollection(element);
                element.SetValue(BehaviorCollectionProperty, behaviors);
            }
            return behaviors;
        }
    }
}
