using System.Windows;
using System.Windows.Input;

namespace LanleTia.UI.PrintWizard
{
    /// <summary>
    /// Interaction logic for QuantityPanel.xaml
    /// </summary>
    public partial class QuantityPanel
    {
        #region value change tracking
        /// <summary>
        /// These flags become true when a value is assigned that differs from the current one, or
        /// when the spin control raises ValueChanged. Setting CopiesChanged clears both.
        /// </summary>
        bool _identicalCopiesChanged = false;
        bool _serializedCopiesChanged = false;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="QuantityPanel"/> class.
        /// </summary>
        public QuantityPanel()
            : base()
        {
            InitializeComponent();

            // The panel binds to itself, so XAML bindings resolve against these properties.
            _quantityPanel.DataContext = this;

            // Both counts start at 1, but the UseDefault flags set next make the getters report 0
            // until the Hide properties clear them.
            this.IdenticalCopies = 1;
            this.SerializedCopies = 1;
            this.UseDefaultSerializedCopies = true;
            this.UseDefaultIdenticalCopies = true;
        }
#region focus methods

        public void FocusIdenticalCopies()
        {
            _identicalCopies.Focus();
        }

        public void FocusSerializedCopies()
        {
            _serializedCopies.Focus();
        }
#endregion
#region validation

        /// <summary>
        /// Reports whether or not the data in the page is valid.
        /// </summary>
        public bool IsSerializedCopiesValid()
        {
            return _serializedCopies.IsValid();
        }

        /// <summary>
        /// Reports whether or not the data in the page is valid.
        /// </summary>
        public bool IsIdenticalCopiesValid()
        {
            return _identicalCopies.IsValid();
        }
#endregion

#region properties
        /// <summary>
        /// Gets the copy number.
        /// </summary>
        public int IdenticalCopies
        {
            get 
            {
                // A result of 0 means "use the document's own default", not zero copies; callers
                // must treat 0 as that case.
                if (this.UseDefaultIdenticalCopies)
                    return 0;

                return _identicalCopies.Value; 
            }

            set
            {
                // The changed flag is worked out before assigning, because assigning may raise
                // ValueChanged and set the flag to true as well.
                _identicalCopiesChanged = !(value == _identicalCopies.Value);
                _identicalCopies.Value = value;
            }
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public int SerializedCopies
        {
            get 
            {
                // A result of 0 means "use the default serial count" while the serial controls are
                // hidden.
                if (this.UseDefaultSerializedCopies)
                    return 0;
                
                return _serializedCopies.Value; 
            }

            set
            {
                // The comparison must run before the assignment to find out whether the value
                // really differs.
                _serializedCopiesChanged = !(value == _serializedCopies.Value);
                _serializedCopies.Value = value;
            }
        }

        /// <summary>
        /// If true, the identical or serialized copies have changed.
        /// </summary>
        public bool CopiesChanged
        {
            get
            {
                return _identicalCopiesChanged || _serializedCopiesChanged;
            }

            set
            {
                // Setting false clears both flags, typically after the values have been used;
                // setting true marks both as changed.
                _serializedCopiesChanged = value;
                _identicalCopiesChanged = value;
            }
        }

        public static readonly DependencyProperty UseDefaultIdenticalCopiesProperty = DependencyProperty.Register("UseDefaultIdenticalCopies",
             typeof(bool), typeof(QuantityPanel), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty UseDefaultSerializedCopiesProperty = DependencyProperty.Register("UseDefaultSerializedCopies",
             typeof(bool), typeof(QuantityPanel), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// If true, the identical copy spin control defaults to its minimum value and isn't changeable.
        /// </summary>
        public bool UseDefaultIdenticalCopies
        {
            get
            {
                return (bool)this.GetValue(UseDefaultIdenticalCopiesProperty);
            }
            private set
            {
                this.SetValue(UseDefaultIdenticalCopiesProperty, value);
            }
        }

        /// <summary>
        /// If true, the serializable copies spin control defaults to its minimum value and isn't changeable.
        /// </summary>
        public bool UseDefaultSerializedCopies
        {
            get
            {
                return (bool)this.GetValue(UseDefaultSerializedCopiesProperty);
            }
            private set
            {
                this.SetValue(UseDefaultSerializedCopiesProperty, value);
            }
        }

        /// <summary>
        /// Hides all the identical copies controls, eg for when the only printable document in the product will serialised, thus 
        /// can only have on identical copy.
        /// </summary>
        /// <remarks>Controls the visibility of the associated UI for this setting.
        /// N.B. The UseDefaultIdenticalCopies property is also controlled by this setting.
        /// </remarks>
        public bool HideIdenticalCopies
        {
            get
            {
                return this.UseDefaultIdenticalCopies;
            }
            set
            {
                this.UseDefaultIdenticalCopies = value;
                this._identicalCopies.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                // The whole panel is collapsed only when both groups are hidden. Showing one group
                // again does not make the panel visible.
                if (this.HideSerializedCopies && this.HideIdenticalCopies)
                    this.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hides all the serial controls, eg for when none of the documents in the product are serialisable, thus 
        /// the serial number will always be one.
        /// </summary>
        /// <remarks>Controls the visibility of the associated UI for this setting.
        /// N.B. The UseDefaultSerializedCopies property is also controlled by this setting.
        /// </remarks>
        public bool HideSerializedCopies
        {
            get
            {
                return this.UseDefaultSerializedCopies;
            }
            set
            {
                this.UseDefaultSerializedCopies = value;
                this._serializedCopies.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                // Same rule as HideIdenticalCopies: the panel collapses only when both groups are
                // hidden.
                if (this.HideSerializedCopies && this.HideIdenticalCopies)
                    this.Visibility = Visibility.Collapsed;
            }
        }
#endregion

#region event handling
        private void SerializedCopies_ValueChanged(object sender, RoutedEventArgs e)
        {
            _serializedCopiesChanged = true;
        }

        private void IdenticalCopies_ValueChanged(object sender, RoutedEventArgs e)
        {
            _identicalCopiesChanged = true;
        }

        /// <summary>
        /// Intercepts the mouse wheel and decrements or increments the value of the control.
        /// </summary>
        private void NumericSpin_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Controls.SpinControl control = sender as Controls.SpinControl;

            if (control != null)
            {
                // A negative delta means the wheel was scrolled down, so the value steps down
                // toward Min.
                if (e.Delta < 0)
                {
                    // With no Min the comparison is false, so the else branch sets the value to 1.
                    // At Min the value is clamped to Min.
                    if (control.Value > control.Min && control.Min.HasValue == true)
                    {
                        control.Value -= 1;
                    }
                    else
                    {
                        // 1 is used as the floor when no Min is set.
                        control.Value = control.Min == null ? 1 : control.Min.Value;
                    }
                }
                else
                {
                    // With no Max the value jumps straight to 999999999 instead of stepping up.
                    if (control.Value < control.Max && control.Max.HasValue == true)
                    {
                        control.Value += 1;
                    }
                    else
                    {
                        control.Value = control.Max == null ? 999999999 : control.Max.Value;
                    }
                }
            }
        }
#endregion   
    }
}
