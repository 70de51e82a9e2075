/*
 * Loads an assembly, finds a class in it by full name and returns a new instance cast to I.
 * Location picks the loader: GardatraModule reads from the program's Module folder, Gac loads by
 * assembly name, and any other value loads from the given path. AssemblyName and ClassName must be
 * set before CreateObject is called. A missing file or class is shown in a message box and yields
 * default(I) instead of an exception.
 */
namespace Gardatra.DataView.External
{
    using System;
    using System.Windows.Forms;

    /// <typeparam name="I">should be a interface</typeparam>
    public class AssemblyActivator<I>
    {
        private AssemblyLocation _Location;
        private string _AssemblyName;

        public AssemblyLocation Location
        {
            get { return _Location; }
            set { _Location = value; }
        }

        public string AssemblyName
        {
            get { return _AssemblyName; }
            set { _AssemblyName = value; }
        }

        public string ClassName { get; set; }

        internal I CreateObject()
        {
            System.Reflection.Assembly objAssembly = null;
            // For GardatraModule, "X.dll" becomes ProgramDirectory + "Module\X.dll". The parts are
            // joined as plain strings, so ProgramDirectory has to end with a path separator.
            string name = this.Location == AssemblyLocation.GardatraModule ?
                    Gardatra.APUtil.APModules.ModuleManager.ProgramDirectory + @"Module\" + AssemblyName :
                    AssemblyName;
            try
            {
                if (this.Location == AssemblyLocation.Gac)
                {
                    objAssembly = System.Reflection.Assembly.Load(name);
                }
                else
                {
                    objAssembly = System.Reflection.Assembly.LoadFrom(name);
                }
            }
            catch (System.IO.FileNotFoundException expt)
            {
                MessageBox.Show(expt.Message);
                return default(I);
            }
            Type type;
            try
            {
                type = objAssembly.GetType(this.ClassName);
            }
            catch (Exception exp)
            {
                Common.GardatraMain.Logger.Error("Class " + this.ClassName + " not found in Assembly " + this.AssemblyName + " at " + name, exp);
                MessageBox.Show("Class " + this.ClassName + " not found in Assembly " + this.AssemblyName + " at " + name
                    + "\r\n\r\n" + exp.Message);
                return default(I);
            }
            // Assembly.GetType returns null rather than throwing when the class is absent, so the
            // usual not-found case lands here.
            if (type == null)
            {
                Common.GardatraMain.Logger.Error("Class " + this.ClassName + " not found in Assembly " + this.AssemblyName + " at " + name);
                MessageBox.Show("Class " + this.ClassName + " not found in Assembly " + this.AssemblyName + " at " + name);
                return default(I);
            }

            // The type needs a parameterless constructor, and the cast throws InvalidCastException
            // if it does not implement I.
            return (I)Activator.CreateInstance(type);
        }
    }

}
