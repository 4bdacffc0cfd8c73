/*
 * Handler signature (object, EventArgs), the same as BikeConsole.Update.
 */
using System;
using System.Windows.Forms;

namespace FitnessEquipmentSimulator
{
    public delegate void UpdateUiDelegate(object sender, EventArgs e);
}
