/*
 * Trigger action that forwards an event to a bound ICommand, passing the CommandParameter property
 * instead of the event's own argument.
 */
namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    public class EventToCommand : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command",
            typeof(ICommand),
            typeof(EventToCommand));

        /// <summary>
        /// Typed as EventArgs, so only EventArgs values can be bound as the parameter.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
           "CommandParameter",
           typeof(EventArgs),
           typeof(EventToCommand));

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }

            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public EventArgs CommandParameter
        {
            get
            {
                return (EventArgs)GetValue(CommandParameterProperty);
            }

            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        protected override void Invoke(object parameter)
        {
            // Nothing runs while the attached element is disabled; when no element is attached,
            // the command still runs.
            if (ElementIsDisabled())
            {
                return;
            }
            // Read once so that CanExecute and Execute use the same command even if the binding
            // changes in between; a null command is skipped.
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }

        private bool ElementIsDisabled()
        {
            var element = AssociatedObject;
            return element != null && !element.IsEnabled;
        }
    }
}
