/*
 * Tests the question-library data model through its public members. The first test turns a
 * question and its choice list into a DataSet, writes it as XML with its schema, reads it back,
 * and rebuilds the items through the item factory. Two tests follow the item state as objects are
 * edited, deleted and accepted. The last checks which item types the factory will build. Each test
 * makes its own objects and shares no state with the others.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Torrira.QLib.DataModel;
using Xunit;

namespace Torrira.Tests
{
    public class QLibDataModelTests
    {
        [Fact]
        public void QuestionWithChoicesGoesToItsDataSetAndBack()
        {
            QLibChoiceList list = new QLibChoiceList(7, "Colours");
            QLibChoice red = list.AddChoice();
            red.ID = 70;
            red.Code = "1";
            red.SetChoiceTextByLanguageId("en", "Red");
            QLibQuestion question = new QLibQuestion(5, "Q1");
            question.SetQuestionTextsByLanguageId("en", "Colour", "Which colour?", "");
            question.ChoiceList = list;

            // Through XML with its schema, as the data crosses the web service.
            StringWriter xml = new StringWriter();
            // WriteSchema on this side and ReadSchema on the other keep the column types; with an
            // inferred schema, DataSet.ReadXml would read every column back as a string.
            question.ToDataSet().WriteXml(xml, XmlWriteMode.WriteSchema);
            DataSet read = new DataSet();
            read.ReadXml(new StringReader(xml.ToString()), XmlReadMode.ReadSchema);
            // The choice list comes back inside the question rather than as a second item, so the
            // factory must yield exactly one item.
            List<QLibItem> items = QLibItemFactory.Instance.QLibItemsFromDataSet(read);

            QLibQuestion back = Assert.IsType<QLibQuestion>(Assert.Single(items));
            Assert.Equal("Q1", back.Name);
            Assert.Equal("Which colour?", back.GetTextByLangId("en").LongLabel);
            Assert.Equal(7, back.ChoiceList.ID);
            Assert.Equal("Red", Assert.Single(back.ChoiceList.Choices).GetText("en"));
            Assert.Equal(QLibItemType.Question, back.GetQItemType());
        }

        [Fact]
        public void ItemStateFollowsNewEditDeleteAndAccept()
        {
            QLibQuestion fresh = new QLibQuestion();
            Assert.Equal(QLibItemState.New, fresh.State);
            fresh.Name = "changed";
            // Editing an item that was never accepted leaves it New, not Modified.
            Assert.Equal(QLibItemState.New, fresh.State);

            QLibQuestion stored = new QLibQuestion(3, "Q3");
            // AcceptChanges marks the item as stored, so the edit on the next line is what makes
            // it Modified.
            stored.AcceptChanges();
            stored.Mask = "$E";
            Assert.Equal(QLibItemState.Modified, stored.State);
            stored.Delete();
            // Once an item is deleted, later edits do not move it back to Modified.
            stored.Name = "again";
            Assert.Equal(QLibItemState.Deleted, stored.State);
        }

        [Fact]
        public void AcceptChangesDropsDeletedChoices()
        {
            QLibChoiceList list = new QLibChoiceList(1, "L");
            QLibChoice kept = list.AddChoice();
            QLibChoice gone = list.AddChoice();
            gone.ID = 2;
            list.RemoveChoice(gone);
            // AcceptChanges drops the removed choice from Choices and turns the remaining new
            // choice into Unmodified.
            list.AcceptChanges();

            Assert.Same(kept, Assert.Single(list.Choices));
            Assert.Equal(QLibItemState.Unmodified, kept.State);
        }

        [Fact]
        public void FactoryRefusesFolderItems()
        {
            Assert.IsType<QLibIncludeFile>(QLibItemFactory.Instance.CreateQLibItem(QLibItemType.IncludeFile));
            // ThrowsAny passes for any exception type, so the test does not depend on which
            // exception the factory throws.
            Assert.ThrowsAny<System.Exception>(() => QLibItemFactory.Instance.CreateQLibItem(QLibItemType.Folder));
        }
    }
}
