/*
 * Picks a display template for each row of a message list. After the base class prepares a
 * container, an item that is not a Message gets the inherited LoadingTemplate. A sent message gets
 * SendItemTemplate, and a received message gets RecieveItemTemplate. Both templates are dependency
 * properties, so they can be set or bound from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ElviRix.Features;

namespace ElviRix.Silverlight.Controls
{
    public class MessagesTemplatedListBox : DynamicLoadTemplatedListBox
    {
        public MessagesTemplatedListBox() : base() { }
        
        /// <summary>
        /// Registered with a null default, so a sent message gets a null ContentTemplate until a
        /// template is assigned.
        /// </summary>
        public static readonly DependencyProperty SendItemTemplateProperty =
            DependencyProperty.Register("SendItemTemplate",
                typeof(DataTemplate), typeof(MessagesTemplatedListBox),
                new PropertyMetadata(null));

        public DataTemplate SendItemTemplate
        {
            get { return (DataTemplate)GetValue(SendItemTemplateProperty); }
            set { SetValue(SendItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty RecieveItemTemplateProperty =
            DependencyProperty.Register("RecieveItemTemplate",
                typeof(DataTemplate), typeof(MessagesTemplatedListBox),
                new PropertyMetadata(null));

        public DataTemplate RecieveItemTemplate
        {
            get { return (DataTemplate)GetValue(RecieveItemTemplateProperty); }
            set { SetValue(RecieveItemTemplateProperty, value); }
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The base call runs first, so the template assignments below come after whatever it
            // does.
            base.PrepareContainerForItemOverride(element, item);

            var listBoxItem = element as ListBoxItem;
            var message = item as Message;

            // Any item that is not a Message, including null, falls to the loading template.
            if (message == null)
            {
                listBoxItem.ContentTemplate = LoadingTemplate;
                return;
            }

            // A message type other than Send or Receive leaves the container's template unchanged.
            if (message.Type == MessageType.Send)
                listBoxItem.ContentTemplate = SendItemTemplate;
            else if (message.Type == MessageType.Receive)
                listBoxItem.ContentTemplate = RecieveItemTemplate;
        }
    }
}
