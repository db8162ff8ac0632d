/*
 * Keeps a 16-bit register value paired with a WinForms text box and shows it in one of three
 * radixes: hexadecimal, unsigned decimal or signed decimal. Setting the value or the radix redraws
 * the box through applyRadix, which also sets its length limit and background colour.
 * TryParseRegTextBox goes the other way: it reads the user's text back into the value under the
 * current radix, then rewrites the box. Display and parsing only act when the radix string matches
 * one of the three names exactly.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace XSOC_Gui
{
    class Register
    {
        private TextBox regTextBox;
        private UInt16 regValue;
        /// <summary>
        /// Any string other than "Hexadecimal", "Unsigned Decimal" or "Signed Decimal" leaves the
        /// text box untouched both on display and on parse.
        /// </summary>
        private string regRadix;

        public Register()
        {
            regTextBox = new TextBox();
            regValue = 0;
            regRadix = "Hexadecimal";
        }

        public TextBox RegTextBox
        {
            get { return regTextBox; }
            set { regTextBox = value; }
        }

        public UInt16 RegValue
        {
            // when "regValue" is retrieved, return it, unmodified
            get { return regValue; }

            // when new value for "regValue" is set, transfer 
            // the new value to Text Box using current radix
            set 
            {
                regValue = value;
                applyRadix();
            }
        }

        public string RegRadix
        {
            // return the current radix
            get { return regRadix; }

            // when the radix is changed, display the Register's Value
            // in the Register's Text Box, using the new radix
            set 
            {
                regRadix = value;
                applyRadix();
            }
        }

        /// <summary>
        /// MaxLength fits the widest text for each radix: four hex digits (FFFF), five unsigned
        /// digits (65535), or six signed characters (-32768).
        /// </summary>
        private void applyRadix()
        {
            if(regRadix.Equals("Hexadecimal"))
            {
                regTextBox.Text = regValue.ToString("X04");
                regTextBox.MaxLength = 4;
                regTextBox.BackColor = System.Drawing.Color.White;
            }
            else if (regRadix.Equals("Unsigned Decimal"))
            {
                regTextBox.Text = regValue.ToString();
                regTextBox.MaxLength = 5;
                regTextBox.BackColor = System.Drawing.Color.Moccasin;
            }
            else if (regRadix.Equals("Signed Decimal"))
            {
                // Reads the same 16 bits as two's complement, so 0xFFFF shows as -1 and 0x8000 as
                // -32768.
                regTextBox.Text = ((Int16)regValue).ToString();
                regTextBox.MaxLength = 6;
                regTextBox.BackColor = System.Drawing.Color.PaleTurquoise;
            }
        }

        public override string ToString()
        {
            return (" Text:" + regTextBox.Text + " Value(hex): " + regValue.ToString("X04") + " " + regRadix);
        }

        public Boolean TryParseRegTextBox()
        {
            UInt16 userEnteredInt = 0;
            Int16 userEnteredSignedInt = 0;
            Boolean isNumberValid = false;

            if (regRadix.Equals("Hexadecimal"))
            {
                isNumberValid = UInt16.TryParse(regTextBox.Text, System.Globalization.NumberStyles.HexNumber, null, out userEnteredInt);
                if (isNumberValid)
                    regValue = userEnteredInt;
                else
                {
                    // When parsing fails, an empty box resets the value to 0. Any other bad text
                    // keeps the previous value, which the rewrite below puts back in the box.
                    if(regTextBox.Text.Length == 0)
                        regValue = 0;
                }

                regTextBox.Text = regValue.ToString("X04");
            }
            else if(regRadix.Equals("Unsigned Decimal"))
            {
                isNumberValid = UInt16.TryParse(regTextBox.Text, System.Globalization.NumberStyles.Integer, null, out userEnteredInt);
                if (isNumberValid)
                    regValue = userEnteredInt;
                else
                {
                    if (regTextBox.Text.Length == 0)
                        regValue = 0;
                }

                regTextBox.Text = regValue.ToString();
            }
            else if (regRadix.Equals("Signed Decimal"))
            {
                // A negative entry is stored by its bit pattern, for example -1 becomes 0xFFFF, so
                // every radix reads and writes the one unsigned value.
                isNumberValid = Int16.TryParse(regTextBox.Text, System.Globalization.NumberStyles.Integer, null, out userEnteredSignedInt);
                if (isNumberValid)
                    regValue = (UInt16)userEnteredSignedInt;
                else
                {
                    if (regTextBox.Text.Length == 0)
                        regValue = 0;
                }

                regTextBox.Text = ((Int16)regValue).ToString();
            }

            // Returns false for an empty box even though the value was reset to 0, so callers
            // cannot tell a cleared box from rejected text by this result alone.
            return isNumberValid;
        }
    }
}
