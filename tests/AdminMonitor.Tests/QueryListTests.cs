/*
 * Exercises the query list view model through xUnit facts. Each fact seeds services, categories
 * and queries with helpers of the ProgramTest base, opens the list, and drives its commands and
 * bound properties the way the view would. Several facts call Refresh and then look nodes up again
 * by name, so they check what survives a reload and not only the in-memory tree. Setters such as
 * SearchText and SelectedItem act as triggers. The order of calls matters: ApplyItem acts on
 * whatever mode an earlier AddService, AddCategory or RenameObject call set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using AdminMonitor.MainPages.QueryEditor;
using AdminMonitor.MainPages.QueryEditor.TreeItems;
using WelranixServerAPI.SystemTasks.AdminTasks;
using Xunit;

namespace AdminMonitor.Tests
{
    public class QueryListTests : ProgramTest
    {
        [Fact]
        public void TreeLoads()
        {
            long category = AddCategory(AddService("Отчёты"), "Продажи");
            AddQuery(category, "GET_SALES", "select 1");
            Open();
            // The nested IsType and Single checks test both the count and the node kind at each
            // level: one service holding one category holding one query.
            TreeItem service = Assert.IsType<ServiceItem>(Assert.Single(list.TreeItems));
            Assert.Equal("Отчёты", service.Name);
            Assert.Same(service, list.SelectedItem);
            TreeItem sales = Assert.IsType<CategoryItem>(Assert.Single(service.Items));
            Assert.Equal(category, sales.ObjectID);
            TreeItem query = Assert.IsType<QueryItem>(Assert.Single(sales.Items));
            Assert.Equal("GET_SALES", query.Name);
            Assert.Same(sales, query.Parent);
            Assert.Equal(Visibility.Visible, list.ControlsVisibility);
            Assert.True(list.ControlsEnabled);
        }

        [Fact]
        public void AddedServiceAndCategoriesKeepTheirOwnIds()
        {
            Open();
            // Adding a service shows the name box, and ApplyItem creates the item from CatName and
            // selects it, which is how the test captures the service below.
            list.AddService.Execute(null);
            Assert.Equal(Visibility.Visible, list.CategoryBoxVis);
            list.CatName = "Склад";
            list.ApplyItem.Execute(null);
            TreeItem service = list.SelectedItem;
            Assert.Equal(Visibility.Collapsed, list.CategoryBoxVis);
            list.AddCategory.Execute(null);
            list.CatName = "Остатки";
            list.ApplyItem.Execute(null);
            TreeItem first = list.SelectedItem;
            // Reselecting the service before the second AddCategory makes the second category a
            // sibling of the first instead of its child.
            list.SelectedItem = service;
            list.AddCategory.Execute(null);
            list.CatName = "Приход";
            list.ApplyItem.Execute(null);
            TreeItem second = list.SelectedItem;

            Assert.Equal(new[] { "Остатки", "Приход" }, service.Items.Select(i => i.Name));
            // Typing and then clearing the search rebuilds the visible roots, and the Same check
            // shows the rebuild reuses the existing node object.
            list.SearchText = "Склад";
            list.SearchText = "";
            Assert.Same(service, Assert.Single(list.TreeItems));
            // After Refresh the tree comes from storage, so matching IDs by name shows each added
            // item kept its own stored ID, and NotEqual rules out both categories sharing one.
            list.Refresh.Execute(null);
            Assert.Equal(service.ObjectID, Node("Склад").ObjectID);
            Assert.Equal(first.ObjectID, Node("Остатки").ObjectID);
            Assert.Equal(second.ObjectID, Node("Приход").ObjectID);
            Assert.NotEqual(first.ObjectID, second.ObjectID);
        }

        [Fact]
        public void EmptyTreeTakesTheButtonsAndSearchWithNothingSelected()
        {
            // Search on a fresh model that has no loaded tree must give an empty result.
            Assert.Empty(new QueryListModel(1).Search("Продажи"));
            Open();
            // Every command below runs with nothing selected, and the fact expects no throw, a
            // closed name box, a hidden move dialog and an empty tree.
            Assert.Null(list.SelectedItem);
            list.AddQuery.Execute(null);
            list.AddCategory.Execute(null);
            list.CatName = "Продажи";
            list.ApplyItem.Execute(null);
            Assert.Equal(Visibility.Collapsed, list.CategoryBoxVis);
            list.RenameObject.Execute("CATEGORY_RENAME");
            list.DeleteObject.Execute(null);
            list.Transfer.Execute(null);
            Assert.Equal(Visibility.Collapsed, list.TransferVis);
            Assert.Empty(list.TreeItems);
        }

        [Fact]
        public void DeletedObjectIsGoneAfterReload()
        {
            long service = AddService("Отчёты");
            // "Вложенное" sits under "Старое", so deleting "Старое" must take its child too, which
            // the final reload confirms by leaving "Отчёты" with no items.
            AddCategory(AddCategory(service, "Старое"), "Вложенное");
            AddService("Пустой");
            Open();
            list.SelectedItem = Node("Старое");
            list.DeleteObject.Execute(null);
            Assert.Null(Node("Старое"));
            list.SelectedItem = Node("Пустой");
            list.DeleteObject.Execute(null);
            // The search round-trip rebuilds the roots, so the deleted empty service must be
            // absent from the rebuilt list as well.
            list.SearchText = "Пустой";
            list.SearchText = "";
            Assert.Equal("Отчёты", Assert.Single(list.TreeItems).Name);
            list.Refresh.Execute(null);
            Assert.Empty(Node("Отчёты").Items);
        }

        [Fact]
        public void RenamedObjectShowsItsNewName()
        {
            AddCategory(AddService("Отчёты"), "Продажи");
            Open();
            TreeItem category = Node("Продажи");
            var changed = new List<string>();
            ((INotifyPropertyChanged)category).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            list.SelectedItem = category;
            list.RenameObject.Execute("CATEGORY_RENAME");
            Assert.Equal("Продажи", list.CatName);
            list.CatName = "Сбыт";
            list.ApplyItem.Execute(null);
            Assert.Equal("Сбыт", category.Name);
            Assert.Contains("Name", changed);

            // The service rename button pressed while a category is selected.
            list.RenameObject.Execute("SERVICE_RENAME");
            // The SERVICE_RENAME key with a category selected still renames that category, and the
            // ID match after Refresh shows the stored name changed on the same object.
            list.CatName = "Реализация";
            list.ApplyItem.Execute(null);
            list.Refresh.Execute(null);
            Assert.Equal(category.ObjectID, Node("Реализация").ObjectID);
        }

        [Fact]
        public void ObjectMovedWithTheDialogStandsUnderItsNewParent()
        {
            long service = AddService("Отчёты");
            AddQuery(AddCategory(service, "Продажи"), "GET_SALES", "select 1");
            AddCategory(service, "Архив");
            Open();
            list.SelectedItem = Node("GET_SALES");
            list.Transfer.Execute(null);
            Assert.Equal(Visibility.Visible, list.TransferVis);
            Assert.Equal("Переместить объект - GET_SALES", list.TransferObjectVM.Title);
            // Nodes is used to reach the category below the dialog's root service by its name.
            list.TransferObjectVM.SelectedItem = Nodes(list.TransferObjectVM.TreeItems).Single(n => n.Name == "Архив");
            list.ApplyMove.Execute(null);
            Assert.Equal(Visibility.Collapsed, list.TransferVis);
            Assert.Equal("GET_SALES", Assert.Single(Node("Архив").Items).Name);
            Assert.Empty(Node("Продажи").Items);

            // Moved back from the editor while a category is clicked in the tree.
            list.SelectedItem = Node("GET_SALES");
            list.SelectedItem = Node("Архив");
            editor.MoveIn.Execute(null);
            Assert.Equal("Переместить объект - GET_SALES", list.TransferObjectVM.Title);
            list.TransferObjectVM.SelectedItem = Nodes(list.TransferObjectVM.TreeItems).Single(n => n.Name == "Продажи");
            list.ApplyMove.Execute(null);
            Assert.Equal("GET_SALES", Assert.Single(Node("Продажи").Items).Name);
            Assert.Empty(Node("Архив").Items);
        }

        [Fact]
        public void SearchFindsQueriesAndTheMoveDialogFindsCategories()
        {
            long service = AddService("Отчёты");
            long sales = AddCategory(service, "Продажи");
            AddQuery(sales, "GET_SALES", "select 1");
            AddQuery(AddCategory(sales, "Архив продаж"), "get_old_sales", "select 1");
            AddQuery(service, "GET_USERS", "select 1");
            Open();
            list.SearchText = "Sales";
            // Search ignores case and lists only matching queries as a flat list, with the nested
            // get_old_sales first; GET_USERS and all categories are left out.
            Assert.Equal(new[] { "get_old_sales", "GET_SALES" }, list.TreeItems.Select(i => i.Name));

            // The move dialog offers the whole tree while the search is shown.
            list.SelectedItem = list.TreeItems[1];
            list.Transfer.Execute(null);
            Assert.Equal("Отчёты", Assert.Single(list.TransferObjectVM.TreeItems).Name);
            list.TransferObjectVM.SearchText = "ПРОДАЖ";
            // Search in the move dialog matches categories, including the nested "Архив продаж",
            // again ignoring case.
            Assert.Equal(new[] { "Продажи", "Архив продаж" }, list.TransferObjectVM.TreeItems.Select(i => i.Name));
            list.TransferObjectVM.SearchText = "";
            Assert.Equal("Отчёты", Assert.Single(list.TransferObjectVM.TreeItems).Name);
            list.CancelMove.Execute(null);
            list.SearchText = "";
            Assert.Equal("Отчёты", Assert.Single(list.TreeItems).Name);
        }

        [Fact]
        public void HistoryHoldsTheLastFiveOpenedQueriesNewestFirst()
        {
            long category = AddCategory(AddService("Отчёты"), "Продажи");
            for (int i = 1; i <= 6; i++)
                AddQuery(category, "Q" + i, "select " + i);
            Open();
            // Selecting Q1 to Q6 in turn fills the history past its cap of five, so Q1 drops out.
            // Reselecting Q4, already present, leaves the order unchanged rather than moving it to
            // the front.
            for (int i = 1; i <= 6; i++)
                list.SelectedItem = Node("Q" + i);
            list.SelectedItem = Node("Q4");
            Assert.Equal(new[] { "Q6", "Q5", "Q4", "Q3", "Q2" }, list.HistoryItems.Select(i => i.Name));

            // After a reload the entry keeps its place and becomes the new node.
            list.Refresh.Execute(null);
            list.SelectedItem = Node("Q4");
            Assert.Equal(new[] { "Q6", "Q5", "Q4", "Q3", "Q2" }, list.HistoryItems.Select(i => i.Name));
            // Same shows the history entry was swapped for the reloaded node object, not kept as
            // the old one.
            Assert.Same(Node("Q4"), list.HistoryItems[2]);
        }

        [Fact]
        public void TaskOnAnObjectThatIsGoneShowsTheServerMessage()
        {
            long category = AddCategory(AddService("Отчёты"), "Продажи");
            Open();
            // Deleting the category directly through an admin task leaves the list holding a stale
            // node, so the list's own delete must fail on the server.
            Admin(l => new DeleteObjectTask(category, l));
            // Clearing the recorded text makes the assertion see only a message shown by this
            // delete.
            MessageBox.LastText = null;
            list.SelectedItem = Node("Продажи");
            list.DeleteObject.Execute(null);
            Assert.Contains("Объект " + category + " не найден", MessageBox.LastText);
        }
    }
}
