/*
 * Lets script in the hosting web page (via System.Windows.Browser's ScriptableMember) drive the
 * launcher UI by command name. Each method compares its first argument with fixed names, ignoring
 * case, and passes the remaining strings to MainPage's static members, its page managers or its
 * progress control. The methods differ only in how many arguments they take. An unmatched name
 * does nothing, and every path returns null except NeedSaveData, which returns the string from
 * MainPage.SaveData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Browser;

namespace zalsafen
{
    public class PelrevoScriptableManagedType
    {
        public PelrevoScriptableManagedType()
        {
        }


        /// <summary>
        /// Handles commands that take no argument. A null command never compares equal to a name,
        /// so it falls through to the final return null.
        /// </summary>
        [ScriptableMemberAttribute]
        public string MfcCommand(string command)
        {
            if (string.Compare(command, "DoResetAll", StringComparison.OrdinalIgnoreCase) == 0)
            {
                MainPage.MainWnd.DoResetAllUiElements();
                return null;
            }
            if (string.Compare(command, "NeedSaveData", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return MainPage.SaveData(false);
            }
            if (string.Compare(command, "exitApp", StringComparison.OrdinalIgnoreCase) == 0)
            {
                MainPage.DoAppExitEffect();
                return null;
            }
            if (string.Compare(command, "SetDefaultPaper", StringComparison.OrdinalIgnoreCase) == 0)
            {
                MainPage.MainWnd.SetDefaultPaper();
                return null;
            }
            if (string.Compare(command, "HomePressed", StringComparison.OrdinalIgnoreCase) == 0)
            {
                MainPage.HomePressed();
                return null;
            }
            if (string.Compare(command, "SwitchMode", StringComparison.OrdinalIgnoreCase) == 0)
            {
                MainPage.MainWnd.StartRotatePage();
                return null;
            }

            return null;
        }


        /// <summary>
        /// Handles commands that take one argument in cmd2.
        /// </summary>
        [ScriptableMemberAttribute]
        public string MfcCommand2(string cmd1, string cmd2)
        {
            if (string.Compare(cmd1, "DoResize", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Size sz = UtilAPI.MakeSize(cmd2);
                MainPage.MainWnd.DoResize(sz.Width, sz.Height);
                return null;
            }
            else if (string.Compare(cmd1, "KeyUp", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A non-numeric cmd2 makes Convert.ToInt32 throw FormatException. The key lists
                // are filled by PelrevoSettings.LoadSettings, so keycode 36 calls HomePressed and
                // keycode 27 matches the power list and does nothing.
                int keyCode = Convert.ToInt32(cmd2);
                if (PelrevoSettings.HomeKeycodes.Contains(keyCode))
                {
                    MainPage.HomePressed();
                }
                else if (PelrevoSettings.PowerKeycodes.Contains(keyCode))
                {
                    // do nothing
                }
                else if (PelrevoSettings.LockScreenKeycodes.Contains(keyCode))
                {
                    // do nothing
                }
                return null;
            }
            else if (string.Compare(cmd1, "AddNewSlItem", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The single item is wrapped in a list because AddNewItems takes a list.
                // WindowsApp items go to the desktop page manager, and any other type goes to the
                // app page manager.
                ButtonItem btn = UtilAPI.GetItemFromCommand(cmd2);
                List<ButtonItem> list = new List<ButtonItem>();
                list.Add(btn);
                if (btn.BindAppInfo.appType == AppType.WindowsApp)
                {
                    MainPage.pageMgrDesktop.AddNewItems(list, false);
                }
                else
                {
                    MainPage.pageMgrApp.AddDragonItem(list[0]);
                }


                return null;
            }
            else if (string.Compare(cmd1, "AddNewSlItemList", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Unlike AddNewSlItem, the list goes to UiPageManager whatever the type of each
                // item.
                List<ButtonItem> btnList = UtilAPI.GetItemListFromCommand(cmd2);
                MainPage.UiPageManager.AddNewItems(btnList, false);
                return null;
            }
            else if (string.Compare(cmd1, "SetSlTheme", StringComparison.OrdinalIgnoreCase) == 0)
            {
                MainPage.MainWnd.SetCustomTheme( Convert.ToInt32(cmd2) );
                return null;
            }
            return null;
        }

        /// <summary>
        /// Handles commands that take two arguments in cmd2 and cmd3.
        /// </summary>
        [ScriptableMemberAttribute]
        public string MfcCommand3(string cmd1, string cmd2, string cmd3)
        {
            if (string.Compare(cmd1, "SetLoadingPersent", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Appends a percent sign, so "42" is shown as "42%".
                string strPresent = string.Format("{0}%", cmd2);
                MainPage.UiPrg.SetPersentText(strPresent);
                return null;
            }
            else if (string.Compare(cmd1, "SetLoadingPrompt", StringComparison.OrdinalIgnoreCase) == 0)
            {
                MainPage.UiPrg.SetPromptText(cmd2);
                return null;
            }
            else if (string.Compare(cmd1, "AsyncWallPaper", StringComparison.OrdinalIgnoreCase) == 0)
            {
                MainPage.MainWnd.ChangeBackground(cmd2, cmd3);
                return null;
            }
            else if (string.Compare(cmd1, "RemoveSlItem", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // cmd3 is parsed as the numeric AppType and cmd2 names the item to remove. Any
                // integer can be cast, and every value other than WindowsApp goes to the app page
                // manager.
                AppType appType = (AppType)Convert.ToInt32(cmd3);
                if (appType == AppType.WindowsApp)
                {
                    MainPage.pageMgrDesktop.RemoveItem(cmd2);
                }
                else
                {
                    MainPage.pageMgrApp.RemoveItem(cmd2);
                }
                return null;
            }
            else if (string.Compare(cmd1, "ChangeWallpaper", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return null;
            }
            else if (string.Compare(cmd1, "HideLoading", StringComparison.OrdinalIgnoreCase) == 0)
            {
                MainPage.HideLoading();
                return null;
            }
            
            return null;
        }

        /// <summary>
        /// Only RenameSlItem is recognised, and it always goes to the desktop page manager with
        /// cmd2 to cmd4 passed unchanged. The result is always null.
        /// </summary>
        [ScriptableMemberAttribute]
        public string MfcCommand4(string cmd1, string cmd2, string cmd3, string cmd4)
        {
            if (string.Compare(cmd1, "RenameSlItem", StringComparison.OrdinalIgnoreCase) == 0)
            {
                MainPage.pageMgrDesktop.RenameSlItem(cmd2, cmd3, cmd4);
            }
            return null;
        }
    }
}
