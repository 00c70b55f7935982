/*
 * Exercises the client tree's view models against real client database files: creating and naming
 * a client, saving device details, moving and merging devices, switching clients, searching and
 * sorting. Each test builds its data with MakeClient or direct controller calls, drives a model
 * method such as Ok or Search, then opens a new DatabaseConnection to check what was stored. The
 * static Constants.ClientIdName is shared state: it picks the file every new DatabaseConnection
 * opens, so the order of MakeClient calls decides which client file is current. Main window and
 * editor models are created with FormatterServices.GetUninitializedObject, so their constructors
 * never run and only the parts a test sets up exist.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using LangDictionary.Properties;
using DataTypes.EventsArgs;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Models;
using MVVM.ViewModels;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace Tests.Clients
{
    public class ClientTreeTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts after TestFolder.Reset
        /// and EstablishConnection, before any DatabaseConnection is opened in its body.
        /// </summary>
        public ClientTreeTests()
        {
            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
        }

        /// <summary>
        /// A client file "id_*.db" holding the client, a localization and the devices.
        /// </summary>
        private static int[] MakeClient(string clientId, params string[] devices)
        {
            // The file must be chosen before the connection opens; MakeClient("C1", "D1") selects
            // "C1_1" plus the client file extension, and that file stays selected after the method
            // returns.
            Constants.ClientIdName = clientId + "_1" + Constants.ClientFileExtension;
            using (var connection = new DatabaseConnection())
            {
                var trees = connection.DbClient.ClientControllerManager.TreeControllers;
                // The client is a root with no parent, the room sits under it, and each device
                // under the room, so a device's short names read client/room/device.
                int clientTree = trees.AddTree(new Domain.Client.Tree { ShortName = clientId, Name = clientId + " Ltd", Type = (int)TREE_TYPES.CLIENT });
                int room = trees.AddTree(new Domain.Client.Tree { ShortName = "Room", Name = "Room", ParentId = clientTree, Type = (int)TREE_TYPES.OBJECT });
                // The result is ordered client, room, then devices in argument order:
                // MakeClient("C1", "D1", "D2") gives [client, room, D1, D2], so index 2 is the
                // first device. ToArray runs the lazy Select while the connection is still open; a
                // bare sequence would add the devices only after the using block had disposed it.
                return new[] { clientTree, room }.Concat(devices.Select(d => trees.AddTree(new Domain.Client.Tree { ShortName = d, Name = d + " name", ParentId = room, Type = (int)TREE_TYPES.DEVICE }))).ToArray();
            }
        }

        [Fact]
        public void ANewClientGetsItsDatabaseAndBecomesTheClientTheTreeShows()
        {
            var main = MainWindowWithoutWindow();
            var model = new AddClientModel();
            // Row 0 becomes the root's ShortName and row 1 its Name; row 3 is stored as the
            // Operator detail, and the rows left untouched are stored with empty values.
            model.DetailsList[0].Value = "C-100";
            model.DetailsList[1].Value = "Acme";
            model.DetailsList[3].Value = "Olga";
            // Stays null unless Ok raises TypeOfWindowClosed, so the first assert catches a
            // missing event; the main window's handler is subscribed second and runs after this
            // recorder.
            WINDOW_CLOSE_TYPES? closed = null;
            model.TypeOfWindowClosed += (s, e) => closed = e.Type;
            model.TypeOfWindowClosed += main.OnTypeOfWindowClosed;

            model.Ok();

            Assert.Equal(WINDOW_CLOSE_TYPES.OK, closed);
            // The new file name starts with the id typed in row 0, followed by an underscore.
            Assert.StartsWith("C-100_", Constants.ClientIdName);
            Assert.True(File.Exists(Path.Combine(Constants.PathToPatAnalyzeClients, Constants.ClientIdName)));
            Assert.Equal(Constants.ClientIdName, DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LAST_CLIENT_ID).Value);
            // The main window builds its tree of the new client (under Mono up to the first WPF icon).
            Assert.Same(main.SelectedTreeViewModel, main.TreeViewModels.Single());
            using (var connection = new DatabaseConnection())
            {
                // Single fails unless the new file holds exactly one tree, the client root.
                var root = connection.DbClient.ClientControllerManager.TreeControllers.GetTrees().Single();
                // The root takes ShortName and Name from rows 0 and 1, the CLIENT type and no
                // parent.
                Assert.Equal(("C-100", "Acme", (int)TREE_TYPES.CLIENT, (int?)null), (root.ShortName, root.Name, root.Type, root.ParentId));
                // Every row of the dialog is stored under its own key.
                Assert.Equal(new[] { "DatePerformed", "Operator/Olga", "Realizer", "Examination", "Protection" },
                    connection.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Select(d => d.Value == "" ? d.Key : d.Key + "/" + d.Value));
            }
        }

        [Fact]
        public void TheTreeGivesAClientWithoutANameANewOne()
        {
            // A client root with an empty Name is stored first; the assert then checks that
            // constructing a TreeViewModel replaced it with a GUID string.
            Constants.ClientIdName = "C0_1" + Constants.ClientFileExtension;
            using (var connection = new DatabaseConnection())
                connection.DbClient.ClientControllerManager.TreeControllers.AddTree(new Domain.Client.Tree { ShortName = "C0", Name = "", Type = (int)TREE_TYPES.CLIENT });

            new TreeViewModel(MainWindowWithoutWindow());

            // ClientIdName still names C0_1, so this reopens the same file, and Single confirms no
            // second tree was added.
            using (var connection = new DatabaseConnection())
                Assert.True(Guid.TryParse(connection.DbClient.ClientControllerManager.TreeControllers.GetTrees().Single().Name, out _));
        }

        [Fact]
        public void EveryLabelledRowOfADeviceKeepsItsValueThroughUpdate()
        {
            // Index 2 is D1's tree id, after the client and the room.
            int device = MakeClient("C1", "D1")[2];
            // Built without its constructor; InitObserver links it to the main model, and the
            // private _treeSelected field, set by reflection, points it at the device whose
            // details Ok saves.
            var editor = (EditTreeElementModel)FormatterServices.GetUninitializedObject(typeof(EditTreeElementModel));
            editor.InitObserver(MainWindowWithoutWindow());
            typeof(EditTreeElementModel).GetField("_treeSelected", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, new Domain.Client.Tree { Id = device, Type = (int)TREE_TYPES.DEVICE });
            var keys = new[] { TREE_DETAILS_DEVICE_TYPES.LastTestResult, TREE_DETAILS_DEVICE_TYPES.AllowableDeviation, TREE_DETAILS_DEVICE_TYPES.ActualVoltageMin, TREE_DETAILS_DEVICE_TYPES.ActualVoltageMax, TREE_DETAILS_DEVICE_TYPES.CurrentCalibrate, TREE_DETAILS_DEVICE_TYPES.PowerCalibrate, TREE_DETAILS_DEVICE_TYPES.PlugDepth };
            // Two leading rows carry the ID and Name labels; the next seven carry each key's
            // device label with values "4.0" to "4.6" in key order. Only these seven keyed rows
            // show up among the stored details.
            editor.DetailsList = new System.Collections.ObjectModel.ObservableCollection<Detail>(new[] { new Detail { Key = Resource.ID, Value = "D1" }, new Detail { Key = Resource.Name, Value = "Drill" } }
                .Concat(keys.Select((k, i) => new Detail { Key = TreeDetailsDictionary.GetTreeDetailName((int)TREE_TYPES.DEVICE, k.ToString()), Value = "4." + i })));

            // The first Ok stores the seven details.
            editor.Ok();
            // Index 8 is the two label rows plus key index 6, PlugDepth, so its value goes from
            // "4.6" to "4.5"; the second Ok has to update that stored row rather than add another.
            editor.DetailsList[8].Value = "4.5";
            editor.Ok();

            using (var connection = new DatabaseConnection())
            {
                var stored = connection.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(d => d.TreeId == device).ToList();
                // Comparing the whole sequence also checks that two saves leave exactly seven rows
                // in key order, with only PlugDepth changed.
                Assert.Equal(keys.Select((k, i) => (k.ToString(), i == 6 ? "4.5" : "4." + i)), stored.Select(d => (d.Key, d.Value)));
                // Each stored key maps back to a non-empty device label.
                Assert.All(stored, d => Assert.NotEqual("", TreeDetailsDictionary.GetTreeDetailName((int)TREE_TYPES.DEVICE, d.Key)));
            }
        }

        /// <summary>
        /// Builds the main model without running its constructor, calls InitObserver and gives it
        /// an empty TreeViewModels list for handlers that add to it.
        /// </summary>
        private static MainWindowModel MainWindowWithoutWindow()
        {
            var main = (MainWindowModel)FormatterServices.GetUninitializedObject(typeof(MainWindowModel));
            main.InitObserver();
            main.TreeViewModels = new System.Collections.ObjectModel.ObservableCollection<TreeViewModel>();
            return main;
        }

        [Fact]
        public void MovingADeviceChangesItsParentAndMergingMovesItsTests()
        {
            int[] ids = MakeClient("C1", "D1", "D2");
            // ids is [client, room, D1, D2]; only D1 gets a test, which the merge later has to
            // carry over to D2.
            int client = ids[0], device1 = ids[2], device2 = ids[3];
            using (var connection = new DatabaseConnection())
                connection.DbClient.ClientControllerManager.TestControllers.AddTest(new Test { TreeId = device1, Evaluation = (int)EVALUATION.PASS, TestDate = DateTime.Today });

            // The move starts from D1 under the room; its list of targets leaves out that current
            // parent and the other device D2, and the client is picked as the new parent.
            var move = new MoveDeviceToOtherLocalizationModel(new Domain.Client.Tree { Id = device1, ParentId = ids[1] });
            Assert.DoesNotContain(move.DetailsList, d => d.Id == ids[1] || d.Id == device2);
            move.SelectedItem = move.DetailsList.Single(d => d.Id == client);
            Domain.Client.Tree moved = null;
            // Captures the tree the model reports, so the event's element can be checked against
            // the stored parent.
            move.MoveDeviceChangedEvent += (s, e) => moved = e.Element;
            move.Ok();

            // After the move D1 sits under the client while D2 is still under the room; the merge
            // lists D2 as its only candidate, written as client/room/device short names.
            var merge = new MergeDeviceModel(new Domain.Client.Tree { Id = device1 });
            Assert.Equal("C1/Room/D2", merge.DetailsList.Single().Value);
            merge.SelectedItem = merge.DetailsList.Single();
            // Merging into the selected D2 reassigns D1's single test to it.
            merge.Ok();

            using (var connection = new DatabaseConnection())
            {
                var manager = connection.DbClient.ClientControllerManager;
                // Both the stored row and the event's element name the client as the new parent,
                // and the only test now belongs to D2.
                Assert.Equal(client, manager.TreeControllers.GetTreeById(device1).ParentId);
                Assert.Equal(client, moved.ParentId);
                Assert.Equal(device2, manager.TestControllers.GetTests().Single().TreeId);
            }
        }

        [Fact]
        public void ChangingTheClientListsTheClientFilesAndSwitchesToTheChosenOne()
        {
            MakeClient("C1", "D1");
            // C2 is created last, so ClientIdName names C2's file before the switch; the later
            // check for C1's name shows the model changed it.
            MakeClient("C2", "D2");
            var main = (MainWindowModel)FormatterServices.GetUninitializedObject(typeof(MainWindowModel));
            main.InitObserver();
            bool told = false;
            // FlagObserver flips told when any observer on the main model's client-changed list is
            // updated.
            main.GetObserverClientChanged.Add(new FlagObserver(() => told = true));
            var model = new ChangeClientModel(main);

            // One entry per client file, identified by its root's short name.
            Assert.Equal(new[] { "C1", "C2" }, model.Clients.Select(x => x.Tree.ShortName).OrderBy(x => x));
            model.SelectedClientWrapper = model.Clients.Single(x => x.Tree.ShortName == "C1");
            // Ok switches ClientIdName to the chosen file, saves it as LAST_CLIENT_ID and notifies
            // the registered observers.
            model.Ok();

            Assert.Equal("C1_1" + Constants.ClientFileExtension, Constants.ClientIdName);
            Assert.Equal(Constants.ClientIdName, DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LAST_CLIENT_ID).Value);
            Assert.True(told);
        }

        /// <summary>
        /// Observer that runs the given action on every Update, whatever flag arrives.
        /// </summary>
        private class FlagObserver : MVVM.Observer.IObserver<OBSERVER>
        {
            private readonly Action _action;
            public FlagObserver(Action action) { _action = action; }
            public void Update(OBSERVER flag) { _action(); }
        }

        [Fact]
        public void SearchFindsADeviceByPartOfItsIdInEveryClientFile()
        {
            MakeClient("C1", "PUMP-17", "DRILL-3");
            MakeClient("C2", "PUMP-99");
            // C1 holds PUMP-17 and DRILL-3 and C2 holds PUMP-99; the lower-case phrase "pump" is
            // searched in every client file.
            var model = new SearchDialogModel { SearchInAllCustomers = true, Phrase = "pump" };

            model.Search();

            // Both pumps match, so matching ignores case and accepts part of an id; each result
            // pairs the client's short name with the device's.
            Assert.Equal(new[] { "C1/PUMP-17", "C2/PUMP-99" }, model.SearchedItem.Select(x => x.ClientID + "/" + x.DeviceShortName).OrderBy(x => x));
            // After searching across files, ClientIdName names C2's file, the one MakeClient("C2")
            // left selected.
            Assert.Equal("C2_1" + Constants.ClientFileExtension, Constants.ClientIdName);

            // A phrase no id or name contains gives an empty result list.
            model.Phrase = "no such device";
            model.Search();
            Assert.Empty(model.SearchedItem);

            // By next test date, a device whose date is empty is passed over.
            int[] saws = MakeClient("C3", "SAW-1", "SAW-2");
            // saws[2] and saws[3] are SAW-1 and SAW-2 in C3; SAW-1 gets an empty next test date
            // and SAW-2 one inside 2026.
            using (var connection = new DatabaseConnection())
            {
                connection.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = saws[2], Key = TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString(), Value = "" });
                connection.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = saws[3], Key = TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString(), Value = "2026-05-01" });
            }
            // With id and name matching off, only the next test date range counts; the devices of
            // C1 and C2 have no such detail and SAW-1's is empty, which leaves SAW-2.
            model = new SearchDialogModel { Phrase = "-", IncludeId = false, IncludeName = false, IncludeDate = true, SearchAfterNextTestDate = true, DateFrom = new DateTime(2026, 1, 1), DateTo = new DateTime(2026, 12, 31) };
            model.Search();
            Assert.Equal(new[] { "SAW-2" }, model.SearchedItem.Select(x => x.DeviceShortName));
        }

        [Fact]
        public void ASearchByDateTakesTheWholeFirstAndLastDay()
        {
            // D1 gets a test on 15 March at 10:30 and D2 a next test date of 1 March.
            int[] ids = MakeClient("C1", "D1", "D2");
            using (var connection = new DatabaseConnection())
            {
                connection.DbClient.ClientControllerManager.TestControllers.AddTest(new Test { TreeId = ids[2], Evaluation = (int)EVALUATION.PASS, TestDate = new DateTime(2026, 3, 15, 10, 30, 0) });
                connection.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(new TreeDetails { TreeId = ids[3], Key = TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString(), Value = "2026-03-01" });
            }
            // The end comes from a date picker (midnight); the start keeps a time of day, as the default one does.
            var model = new SearchDialogModel { IncludeDate = true, SearchAfterTestDate = true, SearchAfterNextTestDate = true, DateFrom = new DateTime(2026, 3, 1, 9, 0, 0), DateTo = new DateTime(2026, 3, 15) };

            // Taken literally, D1's 10:30 on the 15th lies after DateTo (midnight of the 15th) and
            // D2's 1 March lies before DateFrom (9:00 that day); finding both shows the range
            // covers those whole days.
            model.Search();

            Assert.Equal(new[] { "D1", "D2" }, model.SearchedItem.Select(x => x.DeviceShortName).OrderBy(x => x));
        }

        [Fact]
        public void ASearchByTestDateAloneNeedsNoPhrase()
        {
            int[] ids = MakeClient("C1", "D1", "D2", "D3");
            // Tests fall 10, 20 and 40 days after 1 March, on 11 March, 21 March and 10 April, so
            // the March range holds D1 and D2 but not D3.
            using (var connection = new DatabaseConnection())
                foreach (var (id, day) in new[] { (ids[2], 10), (ids[3], 20), (ids[4], 40) })
                    connection.DbClient.ClientControllerManager.TestControllers.AddTest(new Test { TreeId = id, Evaluation = (int)EVALUATION.PASS, TestDate = new DateTime(2026, 3, 1).AddDays(day) });
            // Id and name matching stay ticked, as they are by default; a blank phrase matches nothing by them.
            var model = new SearchDialogModel { IncludeDate = true, SearchAfterTestDate = true, DateFrom = new DateTime(2026, 3, 1), DateTo = new DateTime(2026, 3, 31) };

            // No phrase is set; the test date range alone selects devices.
            model.Search();

            Assert.Equal(new[] { "D1", "D2" }, model.SearchedItem.Select(x => x.DeviceShortName).OrderBy(x => x));
        }

        [Fact]
        public void ANewDeviceInASortedTreeGoesAmongTheDevicesAfterTheObjects()
        {
            var room = new TreeExtended { Element = new Domain.Client.Tree { Id = 1, ShortName = "Room", Type = (int)TREE_TYPES.OBJECT } };
            // The room's children start out of order: Obj00002 (Id 3), Dev00001 (Id 4), Obj00001
            // (Id 2).
            room.Children = new System.Collections.ObjectModel.ObservableCollection<TreeExtended> { Node(room, 3, "Obj00002", "Desk", TREE_TYPES.OBJECT), Node(room, 4, "Dev00001", "Drill", TREE_TYPES.DEVICE), Node(room, 2, "Obj00001", "Shelf", TREE_TYPES.OBJECT) };
            // Only the sort and the private index lookup are called on this instance, which is
            // built without its constructor.
            var model = (TreeModel)FormatterServices.GetUninitializedObject(typeof(TreeModel));
            // Sorting by id puts the objects first, Obj00001 then Obj00002, then the device.
            model.ChangeTreeSortView(SORT_TREE_ELEMENTS_TYPE.BY_ID, room, false);

            // The model's add inserts the new node at this index (the add itself draws WPF icons).
            var index = typeof(TreeModel).GetMethod("GetIndexOfSortedByTreeElements", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(model, new object[] { room, new Domain.Client.Tree { ShortName = "Dev00002", Name = "Saw", Type = (int)TREE_TYPES.DEVICE } });

            Assert.Equal(new[] { "Obj00001", "Obj00002", "Dev00001" }, room.Children.Select(x => x.Element.ShortName));
            // Index 3 is past all three children, after Dev00001, so the new Dev00002 goes last
            // among the devices.
            Assert.Equal(3, index);
        }

        [Fact]
        public void TheTreeIsSortedInEverySortOrderWithLocalizationsBeforeDevices()
        {
            var client = new TreeExtended { Element = new Domain.Client.Tree { Id = 1, ShortName = "C1", Type = (int)TREE_TYPES.CLIENT } };
            // Id order and ShortName order disagree on purpose: Room-z has Id 2 but Room-a has Id
            // 3.
            client.Children = new System.Collections.ObjectModel.ObservableCollection<TreeExtended>(new[]
            {
                Node(client, 5, "D-b", "Alpha", TREE_TYPES.DEVICE),
                Node(client, 2, "Room-z", "Room", TREE_TYPES.OBJECT),
                Node(client, 4, "D-a", "Zulu", TREE_TYPES.DEVICE),
                Node(client, 3, "Room-a", "Room", TREE_TYPES.OBJECT)
            });
            // Room-z's own children start as D-2 then D-1, so the nested level can be checked as
            // well.
            client.Children[1].Children = new System.Collections.ObjectModel.ObservableCollection<TreeExtended> { Node(client.Children[1], 7, "D-2", "B", TREE_TYPES.DEVICE), Node(client.Children[1], 6, "D-1", "A", TREE_TYPES.DEVICE) };
            var model = (TreeModel)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TreeModel));

            model.ChangeTreeSortView(SORT_TREE_ELEMENTS_TYPE.BY_ID, client, true);
            // Room-a comes before Room-z although its Id is larger, so BY_ID orders by ShortName,
            // with objects before devices.
            Assert.Equal(new[] { "Room-a", "Room-z", "D-a", "D-b" }, client.Children.Select(x => x.Element.ShortName));
            // The nested list was sorted in the same call, giving D-1, D-2.
            Assert.Equal(new[] { "D-1", "D-2" }, client.Children[1].Children.Select(x => x.Element.ShortName));

            model.ChangeTreeSortView(SORT_TREE_ELEMENTS_TYPE.BY_NAME, client, true);
            // By name the devices flip to D-b (Alpha) then D-a (Zulu); both rooms are named Room
            // and come out as Room-a, Room-z.
            Assert.Equal(new[] { "Room-a", "Room-z", "D-b", "D-a" }, client.Children.Select(x => x.Element.ShortName));

            model.ChangeTreeSortView(SORT_TREE_ELEMENTS_TYPE.FIRST_OBJECTS_FIRST, client, false);
            // Ids 2, 3, 4, 5 mean Room-z, Room-a, D-a, D-b: objects first, and each group in Id
            // order.
            Assert.Equal(new[] { 2, 3, 4, 5 }, client.Children.Select(x => x.Element.Id));
        }

        private static TreeExtended Node(TreeExtended parent, int id, string shortName, string name, TREE_TYPES type)
        {
            // Parent links the node in memory and ParentId copies the parent's element Id, so both
            // views of the parent agree.
            return new TreeExtended { Parent = parent, Element = new Domain.Client.Tree { Id = id, ShortName = shortName, Name = name, Type = (int)type, ParentId = parent.Element.Id } };
        }
    }
}
