// Stand-in for System.Windows.Interactivity.TriggerBase, EventTrigger, TriggerAction and
// InvokeCommandAction (Blend SDK). EventTrigger hooks the event named by EventName on the associated
// object (found by reflection) and runs its Actions; InvokeCommandAction executes its bound Command.
using System.Reflection;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Freezable, IAttachedObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            "Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        protected TriggerBase()
        {
            // Held in a dependency property so that the actions share this trigger's inheritance context.
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            Actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            Actions.Detach();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected void InvokeActions(object parameter)
        {
            // Blend's TriggerAction has IsEnabled and skips disabled actions; here every action
            // always runs.
            foreach (TriggerAction action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }
    }

    public class EventTrigger : TriggerBase
    {
        private EventInfo hookedEvent;
        private Delegate handler;

        /// <summary>
        /// No default here: a null EventName fails in GetEvent, while Blend's EventTrigger listens
        /// to Loaded.
        /// </summary>
        public string EventName { get; set; }

        protected override void OnAttached()
        {
            hookedEvent = AssociatedObject.GetType().GetEvent(EventName);
            if (hookedEvent == null)
            {
                throw new ArgumentException(string.Format("Event '{0}' not found on type '{1}'.", EventName, AssociatedObject.GetType().Name));
            }
            MethodInfo onEvent = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            handler = Delegate.CreateDelegate(hookedEvent.EventHandlerType, this, onEvent);
            hookedEvent.AddEventHandler(AssociatedObject, handler);
        }

        protected override void OnDetaching()
        {
            if (hookedEvent != null)
            {
                hookedEvent.RemoveEventHandler(AssociatedObject, handler);
                hookedEvent = null;
                handler = null;
            }
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }

        protected override Freezable CreateInstanceCore() => new EventTrigger();
    }

    public abstract class TriggerAction : Freezable, IAttachedObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
        }

        public void Detach()
        {
            AssociatedObject = null;
        }

        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public sealed class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            ICommand command = Command;
            object commandParameter = CommandParameter;
            if (command != null && command.CanExecute(commandParameter))
            {
                command.Execute(commandParameter);
            }
        }

        protected override Freezable CreateInstanceCore() => new InvokeCommandAction();
    }
}
