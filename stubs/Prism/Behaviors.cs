// Stand-in for Prism.Behaviors.EventToCommandBehavior (Prism.Forms): runs a command when the attached element raises the named event.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        /// <summary>
        /// This property has no change callback: EventName is read once at attach. Prism detaches
        /// and resubscribes when EventName changes.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsParameterPathProperty = BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        VisualElement _associated;
        EventInfo _event;
        Delegate _handler;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public string EventArgsParameterPath { get => (string)GetValue(EventArgsParameterPathProperty); set => SetValue(EventArgsParameterPathProperty, value); }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _associated = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"EventToCommandBehavior: {bindable.GetType().Name} has no event named '{EventName}'.");
            _handler = GetType().GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance).CreateDelegate(_event.EventHandlerType, this);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            _associated = null;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = _associated?.BindingContext;

        /// <summary>
        /// Only EventArgsParameterPath supplies the command parameter here. Prism's behavior can
        /// also take a CommandParameter or an EventArgsConverter.
        /// </summary>
        void OnEventRaised(object sender, EventArgs e)
        {
            object parameter = null;
            if (!string.IsNullOrEmpty(EventArgsParameterPath))
            {
                parameter = e;
                foreach (var part in EventArgsParameterPath.Split('.'))
                {
                    if (parameter == null) break;
                    parameter = (parameter.GetType().GetRuntimeProperty(part) ?? throw new MissingMemberException(parameter.GetType().Name, part)).GetValue(parameter);
                }
            }
            if (Command?.CanExecute(parameter) == true) Command.Execute(parameter);
        }
    }
}
