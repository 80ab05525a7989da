/*
 * Pushes a TextBox's Text binding to its source on every text change instead of waiting for the
 * binding's update trigger, which by default is losing focus.
 */
namespace Lormevex.Management.Manager.Common
{
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    public class ImmediateTextboxBindingBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.TextChanged += UpdateBinding;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing on detach stops the TextBox from calling this behaviour once it is
            // removed.
            AssociatedObject.TextChanged -= UpdateBinding;
        }

        /// <summary>
        /// Updates binding on the every key stroke.
        /// </summary>
        private void UpdateBinding(object o, System.EventArgs e)
        {
            var bindingExpression = AssociatedObject.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
            {
                bindingExpression.UpdateSource();
            }
        }
    }
}
