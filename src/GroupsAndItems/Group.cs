/*
 * Group is a serializable DisplayDescription that works out the folder for its settings and saves
 * or loads itself through the base class's Save and Load helpers.
 */
using System;
using System.IO;
using System.Data;
using Gardatra.APUtil;
using Gardatra.Common;

namespace Gardatra.DataView.GroupsAndItems
{
	[Serializable]
	public class Group : DisplayDescription
	{
		#region ctor-------------------------------------------------------------
		
		public Group()
		{
		}
		#endregion
		
		#region Methods----------------------------------------------------------
		
		/// <summary>
		/// Uses the last two folders of _FileName: for "...\Sales\Monthly\g.xml" it yields
		/// CurrentUserDir + "Navpane\Sales\Monthly\". Fewer than three path parts or any exception
		/// give "". With forSave the folder is created and returned; otherwise an existing folder
		/// is preferred and the file's own folder is the fallback.
		/// </summary>
		public string GetSettingSettingsDir(bool forSave)
		{
			
			string sDir = Status.CurrentUserDir;
			
			try
			{
				string[] arr = this._FileName.Split('\\', '/');
				if (arr.Length < 3)
				{
					return "";
				}
				string sGroup = arr[arr.Length -2];
				string sCategory = arr[arr.Length -3];
				sDir += "Navpane\\";
				sDir = sDir + sCategory + "\\";
				sDir = sDir + sGroup;
				//if directory not exists, create it
				if (forSave == true && Directory.Exists(sDir) == false)
				{
					try
					{
						Directory.CreateDirectory(sDir);
					}
					catch
					{
						return "";
					}
				}
				sDir += "\\";
				if (forSave == true)
				{
					return sDir;
				}
				
				if (Directory.Exists(sDir) == true)
				{
					return sDir; 
				}
				
				//try old methode
				return this._FileName.Substring(0, this._FileName.LastIndexOfAny(new[] { '\\', '/' })) + "\\";
				
				
			}
			catch (System.Exception exc)
			{
				GardatraMain.Logger.Error("GetSettingSettingsDir" , exc);
				return "";
			}
		}
		#endregion

		#region Save and Load----------------------------------------------------

		public void Save(string filename)
		{
			Save(filename, typeof(Group), this);
		}

		public static Group Load(string filename)
		{
			return Load(filename, typeof(Group)) as Group;
		}

		#endregion
	}
}
