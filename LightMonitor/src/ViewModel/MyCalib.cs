/*
 * Shows one calibration item from a BmsInfo as a button, a value box and a unit label. The value
 * is scaled by the item's Factor between its stored and displayed forms. Setting Bms refills all
 * three controls through Init.
 */
using System;
using System.Windows.Forms;
using LightMonitor.DataModel;

namespace LightMonitor.ViewModel
{
    public partial class MyCalib : UserControl
    {
        public string CalibName
        {
            get { return buttonName.Text; }
            set { buttonName.Text = value; }
        }

        public ushort CalibValue
        {
            // Reads the box as a whole number and multiplies it by Factor, so with a Factor of 10,
            // text 5 yields 50. Non-numeric or out-of-range text makes Convert.ToUInt16 throw.
            get { return (ushort)(Convert.ToUInt16(textBoxValue.Text) * Bms.Factor); }
            set
            {
                textBoxValue.Text = (value / Bms.Factor).ToString();
            }
        }

        public string Unit
        {
            get { return labelUnit.Text; }
            set
            {
                labelUnit.Text = value;
            }
        }

        public bool ButtonEnable
        {
            set { buttonName.Enabled = value;}
        }

        public int Num { get; set; }

        private BmsInfo _bmsInfo = new BmsInfo();

        public BmsInfo Bms
        {
            get { return _bmsInfo; }
            set { Init(value); }
        }
        
        public MyCalib()
        {
            InitializeComponent();
        }

        public MyCalib(BmsInfo bmsInfo)
        {
            InitializeComponent();
            this.Bms = bmsInfo;
            // Only this constructor wires a click to CalibButtonClick.
            this.buttonName.Click += new System.EventHandler((sender,e) =>
            {
                // Raised with this control as sender, not the button.
                CalibButtonClick?.Invoke(this,e);
            });
        }

        public delegate void CalibButtonClickHandler(MyCalib sender, EventArgs e);

        public event CalibButtonClickHandler CalibButtonClick;

        private void Init(BmsInfo bmsInfo)
        {
            // Stored before CalibValue is set, so the setter divides by the new item's Factor and
            // not the old one.
            _bmsInfo = bmsInfo;
            CalibName = bmsInfo.Name;
            ushort value;
            if(ushort.TryParse(bmsInfo.Value,out value))
            {
                CalibValue = value;
            }
            else
            {
                // A Value that does not parse as a ushort is shown as 0.
                CalibValue = 0;
            }
            Unit = bmsInfo.Unit;
        }
    }
}
