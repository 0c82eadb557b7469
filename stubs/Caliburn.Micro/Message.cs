// Stand-in for the Caliburn.Micro WPF platform package, which no registry here serves: Message.Attach.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]

namespace Caliburn.Micro
{
    /// <summary>
    /// Message.Attach="[Event Click] = [Action FilterAction('applications')]" calls the method of the
    /// element's DataContext, with its string arguments, when the element raises the event.
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Match message = Regex.Match((string)e.NewValue, @"\[Event (\w+)\]\s*=\s*\[Action (\w+)(?:\((.*)\))?\]");
            var element = (FrameworkElement)d;
            var routedEvent = (RoutedEvent)d.GetType().GetField(message.Groups[1].Value + "Event", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
            object[] parameters = message.Groups[3].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => (object)p.Trim().Trim('\'')).ToArray();
            element.AddHandler(routedEvent, new RoutedEventHandler((sender, args) =>
                element.DataContext.GetType().GetMethod(message.Groups[2].Value).Invoke(element.DataContext, parameters)));
        }
    }
}
