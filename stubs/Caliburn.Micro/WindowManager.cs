// Stand-in for the Caliburn.Micro WPF platform package, which no registry here serves: the window
// manager and its view binding conventions.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);
        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>
    /// Opens the view of a view model (...ViewModels.XViewModel gives ...Views.XView) with the model as
    /// its DataContext and its DisplayName as the title.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return CreateWindow(rootModel, settings).ShowDialog();
        }

        public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, settings).Show();
        }

        private static Window CreateWindow(object rootModel, IDictionary<string, object> settings)
        {
            Type modelType = rootModel.GetType();
            string viewName = modelType.FullName.Replace(".ViewModels.", ".Views.");
            var window = (Window)Activator.CreateInstance(modelType.Assembly.GetType(viewName.Substring(0, viewName.Length - "Model".Length), true));
            window.DataContext = rootModel;
            window.SetBinding(Window.TitleProperty, nameof(IHaveDisplayName.DisplayName));
            Bind(window, rootModel);
            // Each setting is set on the window property of the same name, where there is one.
            foreach (var setting in settings ?? new Dictionary<string, object>())
            {
                typeof(Window).GetProperty(setting.Key)?.SetValue(window, setting.Value);
            }
            (rootModel as IActivate)?.ActivateAsync();
            return window;
        }

        /// <summary>
        /// A named element whose name is a public method of the model calls it on the element's default
        /// event; a TextBox or TextBlock whose name is a property of the model binds its Text to it.
        /// </summary>
        private static void Bind(DependencyObject element, object model)
        {
            if (element is FrameworkElement named && named.Name != "")
            {
                MethodInfo method = model.GetType().GetMethod(named.Name);
                RoutedEvent defaultEvent = element is MenuItem ? MenuItem.ClickEvent
                    : element is ButtonBase ? ButtonBase.ClickEvent
                    : element is Selector ? Selector.SelectionChangedEvent : null;
                if (method != null && defaultEvent != null)
                {
                    named.AddHandler(defaultEvent, new RoutedEventHandler((sender, e) => method.Invoke(model, null)));
                }
                else if (model.GetType().GetProperty(named.Name) != null)
                {
                    if (element is TextBox)
                    {
                        named.SetBinding(TextBox.TextProperty, new Binding(named.Name) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    }
                    if (element is TextBlock)
                    {
                        named.SetBinding(TextBlock.TextProperty, named.Name);
                    }
                }
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is DependencyObject childElement)
                {
                    Bind(childElement, model);
                }
            }
        }
    }
}
