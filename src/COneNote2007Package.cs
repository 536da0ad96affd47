/*
 * Snagit package class whose Install and Uninstall do nothing, so setting up or removing the
 * accessory runs no extra steps here.
 */
namespace OneNote2007Output
{
    using System;
    using System.Runtime.InteropServices;

    using SNAGITLib;

    [
    ComVisible(true),
    ClassInterface(ClassInterfaceType.None),
    Guid("A8F5A6D2-8330-4293-95F8-BE694A48E9BD")
    ]

    public class COneNote2007Package
        : MarshalByRefObject, IPackageSetup
    {

        [ComVisible(true)]
        public void Install()
        {
        }   // end Install

        [ComVisible(true)]
        public void Uninstall()
        {
        }// end Uninstall

    }
}
