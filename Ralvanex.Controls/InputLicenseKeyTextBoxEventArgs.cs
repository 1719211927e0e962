/*
 * Carries the key text and the raising InputLicenseKeyTextBox for its TextValidated and
 * TextChanging events; the parameterless constructor leaves both properties null.
 */
using System;

namespace Ralvanex.Controls
{
  public class InputLicenseKeyTextBoxEventArgs : EventArgs
  {
    public string Text { get; set; }

    public InputLicenseKeyTextBox LicenseKeyTextBox
    {
      get;
      set;
    }

    public InputLicenseKeyTextBoxEventArgs()
    {
    }

    public InputLicenseKeyTextBoxEventArgs(string text)
    {
      this.Text = text;
    }

    public InputLicenseKeyTextBoxEventArgs(string text, InputLicenseKeyTextBox lkeyTextBox)
    {
      this.Text = text;
      this.LicenseKeyTextBox = lkeyTextBox;
    }
  }
}
