// Stand-in for the Telerik WPF controls that MiviLor's window uses (the package is not served):
// thin subclasses of WPF controls with only the members that MainWindow uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Data
{
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            // Adds items one at a time and raises CollectionChanged for each; Telerik's AddRange
            // suspends notifications during the add.
            foreach (var item in items) Add(item);
        }
    }
}

namespace Telerik.Windows.Controls
{
    public class Label : System.Windows.Controls.Label
    {
    }

    public class RadButton : Button
    {
    }

    public class RadExpander : Expander
    {
    }

    /// <summary>
    /// Shows its content, disabled while busy.
    /// </summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy), typeof(bool),
            typeof(RadBusyIndicator), new PropertyMetadata(false, (d, e) => ((UIElement)d).IsEnabled = !(bool)e.NewValue));

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }
    }

    public class RadWatermarkTextBox : TextBox
    {
        public object WatermarkContent
        {
            // The watermark becomes the tooltip here, while Telerik draws it inside the empty box.
            get => ToolTip;
            set => ToolTip = value;
        }
    }

    /// <summary>
    /// A password box whose Password can be bound.
    /// </summary>
    public class RadPasswordBox : ContentControl
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(nameof(Password), typeof(string),
            typeof(RadPasswordBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadPasswordBox)d).ShowPassword((string)e.NewValue)));

        private readonly PasswordBox _passwordBox = new PasswordBox();

        public RadPasswordBox()
        {
            Content = _passwordBox;
            _passwordBox.PasswordChanged += (_, _) => Password = _passwordBox.Password;
        }

        public string Password
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        private void ShowPassword(string password)
        {
            if (_passwordBox.Password != password) _passwordBox.Password = password ?? string.Empty;
        }
    }

    public class SelectionChangeEventArgs : EventArgs
    {
    }

    public class RadGridView : DataGrid
    {
        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // The arguments carry no added or removed items, unlike Telerik's, which list them.
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs());
        }
    }

    public class GridViewDataColumn : DataGridTextColumn
    {
        public BindingBase DataMemberBinding
        {
            get => Binding;
            set => Binding = value;
        }
    }

    public class GridViewCheckBoxColumn : DataGridCheckBoxColumn
    {
        public BindingBase DataMemberBinding
        {
            get => Binding;
            set => Binding = value;
        }
    }
}
