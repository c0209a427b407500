/*
 * Attaches the add-on to the running SAP Business One client through the UI API, takes the DI API
 * company from that session, and registers which UI events reach the add-on. SetApplication stores
 * the application in Globals.SBO_Application, and ConnectToCompany and SetFilters both dereference
 * that field, so it has to be filled first. Failures are shown in a message box and not rethrown:
 * SetApplication returns nothing either way, and ConnectToCompany reports failure by returning
 * false.
 */
using System;
using System.Windows.Forms;
using SAPbouiCOM;
using SAPbobsCOM;

namespace GenerarFacturas.App
{
    class Connect
    {
        #region INICIAR
        public static void SetApplication()
        {
            try
            {
                SboGuiApi SboGuiApi = null;
                string sConnectionString = null;


                SboGuiApi = new SboGuiApi();

                // Element 0 of GetCommandLineArgs is the program's own path, so one extra argument
                // gives a Length of 2 and index 1 becomes the connection string; with no extra
                // argument, the path itself is passed.
                if (System.Environment.GetCommandLineArgs().Length > 1)
                    sConnectionString = System.Convert.ToString(System.Environment.GetCommandLineArgs().GetValue(1));
                else
                    sConnectionString = System.Convert.ToString(System.Environment.GetCommandLineArgs().GetValue(0));

                // Connect has to succeed before GetApplication can return the session's
                // application object.
                SboGuiApi.Connect(sConnectionString);
                Globals.SBO_Application = SboGuiApi.GetApplication();
            }
            catch (Exception ex)
            {
                // The WinForms box is used here because Globals.SBO_Application may not exist yet,
                // and in that case it stays unset for the caller.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region CONECCION DE COMPAÑIA
        public static bool ConnectToCompany()
        {
           
            try
            {
                // GetDICompany reuses the client's logged-on session, so no separate database
                // login is made here.
                Globals.oCompany = Globals.SBO_Application.Company.GetDICompany();
                return true;
            }
            catch (Exception ex)
            {
                // The UI connection exists by this point, so the error goes through the client's
                // own message box.
                Globals.SBO_Application.MessageBox(ex.Message);
                return false;
            }
            
        }
        #endregion

        #region DEFINIR FILTROS
        public static void SetFilters()
        {
            // A new collection replaces any earlier one, so calling SetFilters again starts the
            // filter set over.
            Globals.oFilters = new EventFilters();

            // MENU CLICK
            Globals.oFilter = Globals.oFilters.Add(BoEventTypes.et_MENU_CLICK);
            // Each SetFilter call sends the whole growing collection, so the last call registers
            // all seven event types.
            Globals.SBO_Application.SetFilter(Globals.oFilters);

            // COMBO SELECT
            Globals.oFilter = Globals.oFilters.Add(BoEventTypes.et_COMBO_SELECT);
            Globals.SBO_Application.SetFilter(Globals.oFilters);

            Globals.oFilter = Globals.oFilters.Add(BoEventTypes.et_ITEM_PRESSED);
            // ITEM_PRESSED arrives only from the form types "Acond", "FrmImpRec", "139", "142" and
            // "1470000200"; types without AddEx arrive from every form.
            Globals.oFilter.AddEx("Acond");
            Globals.oFilter.AddEx("FrmImpRec");
            Globals.oFilter.AddEx("139");
            Globals.oFilter.AddEx("142");
            Globals.oFilter.AddEx("1470000200");
            Globals.SBO_Application.SetFilter(Globals.oFilters);

            Globals.oFilter = Globals.oFilters.Add(BoEventTypes.et_CLICK);
            Globals.SBO_Application.SetFilter(Globals.oFilters);

            Globals.oFilter = Globals.oFilters.Add(BoEventTypes.et_FORM_LOAD);
            Globals.SBO_Application.SetFilter(Globals.oFilters);

            Globals.oFilter = Globals.oFilters.Add(BoEventTypes.et_FORM_DATA_LOAD);
            Globals.SBO_Application.SetFilter(Globals.oFilters);

            Globals.oFilter = Globals.oFilters.Add(BoEventTypes.et_FORM_DATA_ADD);
            // FORM_DATA_ADD is limited to form types "170" and "60091".
            Globals.oFilter.AddEx("170");
            Globals.oFilter.AddEx("60091");
            Globals.SBO_Application.SetFilter(Globals.oFilters);

            
        }
        #endregion
    }
}
