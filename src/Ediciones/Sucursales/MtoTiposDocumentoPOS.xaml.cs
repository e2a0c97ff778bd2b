/*
 * Runs a maintenance screen that assigns document types, with an optional currency, to points of
 * sale. The constructor loads the document types, currencies and branches. It then builds two flat
 * check trees: branches with their POS, and document kinds with their document types. Checking
 * leaf nodes fills SelectedPointsOfSale and SelectedTiposDocumento, and the new button turns every
 * chosen pair into a menu configuration entry, saves them and reloads the grid. The remove button
 * deletes the focused grid row's entry and saves its POS.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace BeldeVik.Ediciones.Sucursales
{
    /// <summary>
    /// Lógica de interacción para MtoTiposDocumentoPOS.xaml
    /// </summary>
    public partial class MtoTiposDocumentoPOS : CasoUso
    {
        public List<Sucursal> Sucursales { get; set; }
        /// <summary>
        /// Filled and emptied only by the tree check handlers, so it holds only the POS objects of
        /// checked leaf nodes.
        /// </summary>
        public List<POS> SelectedPointsOfSale { get; set; }
        public List<TipoDocumento> TipoDocumentoLookup { get; set; }
        public List<TipoDocumento> SelectedTiposDocumento { get; set; }
        public List<Moneda> MonedaLookup { get; set; }
        public Moneda SelectedMoneda { get; set; }
        /// <summary>
        /// Grid rows, one per configuration entry of each POS; cleared and refilled by
        /// UpdateTiposDocumento.
        /// </summary>
        public ObservableCollection<TipoDocumentoSucursalPOS> TiposDocumentoSucursalPOS { get; set; }
        /// <summary>
        /// Flat list turned into a tree by ParentID; roots have ParentID 0.
        /// </summary>
        public List<TreeItem> SucursalPosTreeItems { get; set; }
        public List<TreeItem> TipoDocumentoTreeItems { get; set; }
        

        public MtoTiposDocumentoPOS(IPoint.Commons.UI.Interfaces.IIPointApp app) : base(app)
        {
            IsModificationControlEnabled = false;

            // Both save paths cast Facade to ServerFacade, so any other facade is rejected here,
            // before those casts could yield null.
            if (!(Facade is ServerFacade))
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            var tipos1 = Facade.GetTiposDocumento(TipoDoc.Venta, _QueryHelper);
            var tipos2 = Facade.GetTiposDocumento(TipoDoc.Devolucion, _QueryHelper);
            var tipos3 = Facade.GetTiposDocumento(TipoDoc.CobroVenta, _QueryHelper);
            var tipos4 = Facade.GetTiposDocumento(TipoDoc.Reversion, _QueryHelper);
            // The concatenation order (sale, collection, return, reversal) also fixes the order of
            // the root nodes in the document type tree.
            TipoDocumentoLookup = tipos1.Concat(tipos3).Concat(tipos2).Concat(tipos4).ToList();
            MonedaLookup = Facade.GetAllObject<Moneda>(_QueryHelper);
            Sucursales = Facade.GetAllObject<Sucursal>(_QueryHelper);
            SelectedPointsOfSale = new List<POS>();
            SelectedTiposDocumento = new List<TipoDocumento>();
            TiposDocumentoSucursalPOS = new ObservableCollection<TipoDocumentoSucursalPOS>();
            // All lists are filled before InitializeComponent, so they already hold data when the
            // markup is built.
            UpdateTiposDocumento();
            SetupSucursalPosTree();
            // Depends on TipoDocumentoLookup, which must already be loaded.
            SetupTipoDocumentoTree();

            InitializeComponent();
        }

        public override FrameworkElement ContentTitleElement => ContentTitle;

        private void NewTiposDocumento_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is saved unless at least one POS and one document type are checked.
                if (!SelectedPointsOfSale.Any())
                    return;
                if (!SelectedTiposDocumento.Any())
                    return;

                using (WaitCursor())
                {
                    var configsByPos = new Dictionary<long, List<ConfiguracionMenuPOS>>();
                    foreach (var pos in SelectedPointsOfSale)
                    {
                        // j numbers the new entries after the POS's existing ones. For example, a
                        // POS with 3 entries and two new types gets Orden 4 and 5. A skipped
                        // repeat does not use up a number.
                        var j = 1;
                        var configMenu = new List<ConfiguracionMenuPOS>();
                        foreach (var tipoDoc in SelectedTiposDocumento)
                        {
                            // Each check reloads the POS from the facade, so the comparison uses
                            // stored entries, not the grid.
                            if (IsTipoDocumentoRepeated(pos.ID, tipoDoc))
                                continue;

                            configMenu.Add(new ConfiguracionMenuPOS
                            {
                                IDPOS = pos.ID,
                                IDMoneda = SelectedMoneda?.ID,
                                IDTipoDocumento = tipoDoc.ID,
                                Orden = pos.TiposDocumentoUsuarios.Count + j++
                            });
                        }
                        // A POS whose chosen types are all repeats still gets an entry, holding an
                        // empty list.
                        configsByPos[pos.ID] = configMenu;
                    }
                    (Facade as ServerFacade).SavePOSTiposDocumento(SelectedPointsOfSale, configsByPos);
                    // Reloads the grid so the new entries appear.
                    UpdateTiposDocumento();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private bool IsTipoDocumentoRepeated(long posID, TipoDocumento tipoDoc)
        {
            // Loads the POS with its entries, including each entry's document type and currency.
            var existingPOS = Facade.GetObjectByID<POS>(posID, _QueryHelper, true, 
                x => x.TiposDocumentoUsuarios, x => x.TiposDocumentoUsuarios[0].TipoDocumento,
                x => x.TiposDocumentoUsuarios[0].Moneda);
            // Repeated means the same document type with the same currency ID. Null currencies
            // compare equal, so an entry without currency repeats when SelectedMoneda is null.
            return existingPOS.TiposDocumentoUsuarios
                .Where(x => Equals(x.TipoDocumento, tipoDoc) && IDsHelper.IdOrNull(x.Moneda) == IDsHelper.IdOrNull(SelectedMoneda))
                .Any();
        }

        private void SucursalPosTree_NodeCheckStateChanged(object sender, TreeListNodeEventArgs e)
        {
            Tree_NodeCheckStateChanged(e, SelectedPointsOfSale);
        }

        private void TipoDocumentoTree_NodeCheckStateChanged(object sender, TreeListNodeEventArgs e)
        {
            Tree_NodeCheckStateChanged(e, SelectedTiposDocumento);
        }

        private void Tree_NodeCheckStateChanged<T>(TreeListNodeEventArgs e, ICollection<T> collection)
        {
            // A null IsChecked (an indeterminate state) changes nothing.
            if (e.Node.IsChecked != null)
            {
                var treeItem = (TreeItem)((TreeListNodeBase)e.Node).Content;
                // Only nodes with a parent carry Content. Root nodes (branches or document kinds)
                // are skipped, so the collection only receives POS or TipoDocumento objects.
                var isLeafNode = e.Node.ParentNode != null;
                if (e.Node.IsChecked.Value)
                {
                    if (isLeafNode)
                        collection.Add((T)treeItem.Content);
                }
                else
                {
                    if (isLeafNode)
                        collection.Remove((T)treeItem.Content);
                }
            }
        }

        private void bRemoveTipoDocumento_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wc = WaitCursor())
                {
                    if (!MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, typeof(TipoDocumento), wc))
                        return;

                    // When a row is removed, its configuration entry is removed from the POS with
                    // delete and the POS is saved.
                    var sel = RemoveFromGrid(GrdTiposDocumento, TiposDocumentoSucursalPOS, false);
                    if (sel != null)
                    {
                        sel.POS.StartNulleableTracking();
                        sel.POS.TiposDocumentoUsuarios.RemoveWithDelete(sel.ConfiguracionMenuPOS);
                        (Facade as ServerFacade).SavePOS(sel.POS);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void TableView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                // Removal is enabled only while a grid row is focused.
                bRemoveTipoDocumento.IsEnabled =
                    GrdTiposDocumento.GetFocusedItem<TipoDocumentoSucursalPOS>() != null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void UpdateTiposDocumento()
        {
            // The query context is recreated before reloading, and the rows are cleared so nothing
            // is listed twice.
            _QueryHelper.ReCreateContext();
            TiposDocumentoSucursalPOS.Clear();

            var posList = Facade.GetAllObject<POS>(_QueryHelper, true, x => x.TiposDocumentoUsuarios,
                x => x.TiposDocumentoUsuarios[0].TipoDocumento, x => x.TiposDocumentoUsuarios[0].Moneda);
            posList.ForEach(pos =>
            {
                // Adds one grid row per configuration entry, carrying the POS's branch for
                // display.
                pos.TiposDocumentoUsuarios.ToList().ForEach(t => TiposDocumentoSucursalPOS.Add(
                    new TipoDocumentoSucursalPOS
                    {
                        Sucursal = pos.Sucursal,
                        POS = pos,
                        ConfiguracionMenuPOS = t
                    }));
            });
        }

        private void SetupSucursalPosTree()
        {
            var posList = Facade.GetAllObject<POS>(_QueryHelper, true, x => x.TiposDocumentoUsuarios).ToList();
            SucursalPosTreeItems = new List<TreeItem>();
            // Maps each branch ID to its tree item ID so POS nodes can find their parent.
            var sucursalIDs = new Dictionary<long,int>();
            var j = 1;
            // Branches, sorted by name, take IDs 1..n, and POS nodes continue from n+1. With two
            // branches, they get 1 and 2, and the first POS gets 3.
            foreach (var sucursal in Sucursales.OrderBy(s => s.Nombre))
            {
                var treeItemID = j++;
                sucursalIDs[sucursal.ID] = treeItemID;
                SucursalPosTreeItems.Add(new TreeItem
                {
                    ID = treeItemID,
                    Name = sucursal.Nombre,
                    ParentID = 0
                });
            }

            foreach (var pos in posList)
            {
                // A POS whose branch is not in Sucursales is left out of the tree.
                if (sucursalIDs.TryGetValue(pos.Sucursal.ID, out var parentID))
                {
                    SucursalPosTreeItems.Add(new TreeItem
                    {
                        ID = j++,
                        Name = pos.Nombre,
                        ParentID = parentID,
                        Content = pos
                    });
                }
            }
        }

        private void SetupTipoDocumentoTree()
        {
            TipoDocumentoTreeItems = new List<TreeItem>();
            var rootNodeIDs = new Dictionary<TipoDoc, int>();

            var j = 1;
            // Distinct keeps the first-seen order, so the root nodes follow the lookup order.
            var docTipos = TipoDocumentoLookup.Select(x => x.Tipo).Distinct().ToList();
            foreach(var docTipo in docTipos)
            {
                var treeItemID = j++;
                rootNodeIDs[docTipo] = treeItemID;
                TipoDocumentoTreeItems.Add(new TreeItem
                {
                    ID = treeItemID,
                    Name = docTipo.ToString(),
                    ParentID = 0
                });
            }

            foreach (var tipoDoc in TipoDocumentoLookup)
            {
                // The roots were built from this same list, so every document type finds its
                // parent here.
                if (rootNodeIDs.TryGetValue(tipoDoc.Tipo, out var parentID))
                {
                    TipoDocumentoTreeItems.Add(new TreeItem
                    {
                        ID = j++,
                        Name = tipoDoc.Nombre,
                        ParentID = parentID,
                        Content = tipoDoc
                    });
                }
            }
        }

        /// <summary>
        /// A grid row linking one configuration entry to its POS and that POS's branch.
        /// </summary>
        public class TipoDocumentoSucursalPOS
        {
            public Sucursal Sucursal { get; set; }
            public POS POS { get; set; }
            public ConfiguracionMenuPOS ConfiguracionMenuPOS { get; set; }
        }

        /// <summary>
        /// A node of the flat trees: ParentID 0 marks a root, and Content holds the entity for leaf
        /// nodes and is empty for roots.
        /// </summary>
        public class TreeItem
        {
            public long ID { get; set; }
            public string Name { get; set; }
            public long ParentID { get; set; }
            public object Content { get; set; }
        }
    }
}
