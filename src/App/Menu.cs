/*
 * Adds three string entries under an existing application menu, reusing one creation-parameter
 * object, and shows any failure on the status bar instead of throwing.
 */
using System;
using SAPbouiCOM;

namespace GenerarFacturas.App
{
    public class Menu
    {
        public static void AddMenuItems()
        {
            Menus oMenus = null;
            MenuItem oMenuItem = null;

            MenuCreationParams oCreationPackage = null;
            // One parameter object serves all three entries; only its ID and caption change
            // between AddEx calls, so the Type set once stays mt_STRING for every entry.
            oCreationPackage = Globals.SBO_Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
            try
            {
                oMenuItem = Globals.SBO_Application.Menus.Item("3584");

                oMenus = oMenuItem.SubMenus;

                oCreationPackage.Type = BoMenuType.mt_STRING;
                oCreationPackage.UniqueID = "Acond_1";
                oCreationPackage.String = "Gestionar Acondicionamiento";

                try
                {
                    oMenus.AddEx(oCreationPackage);
                }
                catch (Exception er)
                {
                    throw er;

                }

                oCreationPackage.UniqueID = "ImpRec_1";
                oCreationPackage.String = "Importar Recaudación";
                // A failure here or in an earlier step skips any entries not yet added, since
                // control jumps straight to the outer catch.
                oMenus.AddEx(oCreationPackage);

                oCreationPackage.UniqueID = "Migrar_1";
                oCreationPackage.String = "Migrar";
                oMenus.AddEx(oCreationPackage);
            }
            catch (Exception er)
            {
                Globals.SBO_Application.SetStatusBarMessage(er.Message, BoMessageTime.bmt_Short, false);
            }
        }
    }
}
