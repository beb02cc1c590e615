using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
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
            list.SelectedItem = service;
            list.AddCategory.Execute(null);
            list.CatName = "Приход";
            list.ApplyItem.Execute(null);
            TreeItem second = list.SelectedItem;

            Assert.Equal(new[] { "Остатки", "Приход" }, service.Items.Select(i => i.Name));
            list.Refresh.Execute(null);
            Assert.Equal(service.ObjectID, Node("Склад").ObjectID);
            Assert.Equal(first.ObjectID, Node("Остатки").ObjectID);
            Assert.Equal(second.ObjectID, Node("Приход").ObjectID);
            Assert.NotEqual(first.ObjectID, second.ObjectID);
        }

        [Fact]
        public void DeletedObjectIsGoneAfterReload()
        {
            long service = AddService("Отчёты");
            AddCategory(AddCategory(service, "Старое"), "Вложенное");
            Open();
            list.SelectedItem = Node("Старое");
            list.DeleteObject.Execute(null);
            Assert.Null(Node("Старое"));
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
            list.TransferObjectVM.SelectedItem = Nodes(list.TransferObjectVM.TreeItems).Single(n => n.Name == "Архив");
            list.ApplyMove.Execute(null);
            Assert.Equal(Visibility.Collapsed, list.TransferVis);
            Assert.Equal("GET_SALES", Assert.Single(Node("Архив").Items).Name);
            Assert.Empty(Node("Продажи").Items);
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
            Assert.Equal(new[] { "get_old_sales", "GET_SALES" }, list.TreeItems.Select(i => i.Name));
            list.SearchText = "";
            Assert.Equal("Отчёты", Assert.Single(list.TreeItems).Name);

            list.SelectedItem = Node("GET_USERS");
            list.Transfer.Execute(null);
            list.TransferObjectVM.SearchText = "ПРОДАЖ";
            Assert.Equal(new[] { "Продажи", "Архив продаж" }, list.TransferObjectVM.TreeItems.Select(i => i.Name));
            list.TransferObjectVM.SearchText = "";
            Assert.Equal("Отчёты", Assert.Single(list.TransferObjectVM.TreeItems).Name);
        }

        [Fact]
        public void HistoryHoldsTheLastFiveOpenedQueriesNewestFirst()
        {
            long category = AddCategory(AddService("Отчёты"), "Продажи");
            for (int i = 1; i <= 6; i++)
                AddQuery(category, "Q" + i, "select " + i);
            Open();
            for (int i = 1; i <= 6; i++)
                list.SelectedItem = Node("Q" + i);
            list.SelectedItem = Node("Q4");
            Assert.Equal(new[] { "Q6", "Q5", "Q4", "Q3", "Q2" }, list.HistoryItems.Select(i => i.Name));
        }

        [Fact]
        public void TaskOnAnObjectThatIsGoneShowsTheServerMessage()
        {
            long category = AddCategory(AddService("Отчёты"), "Продажи");
            Open();
            Admin(l => new DeleteObjectTask(category, l));
            MessageBox.LastText = null;
            list.SelectedItem = Node("Продажи");
            list.DeleteObject.Execute(null);
            Assert.Contains("Объект " + category + " не найден", MessageBox.LastText);
        }
    }
}
