/*
 * Rebuilds items from DataSets produced by ToDataSet and creates empty items by type.
 * QLibItemsFromDataSet first turns every row into an object of the type named by its table,
 * copying non-null columns into same-named properties and then restoring State. It then links
 * texts to choices, choices to lists, and texts and a list to each question, and returns only
 * top-level items. Lists claimed by a question are removed from the result, while unclaimed lists
 * stay in it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Torrira.QLib.DataModel
{
    /// <summary>
    /// Factory used to create Items.
    /// </summary>
    public class QLibItemFactory
    {
        #region -- Fields -- 
        private static QLibItemFactory _factory;
        #endregion

        #region -- Properties --
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static QLibItemFactory Instance
        {
            get
            {
                if (_factory == null)
                {
                    _factory = new QLibItemFactory();
                }
                return _factory;
            }
        }
        #endregion

        #region -- DataTable methods --

        /// <summary>
        /// Create a qlibitem of itemtype _itemType
        /// </summary>
        /// <param name="_itemType"></param>
        /// <returns></returns>
        public QLibItem CreateQLibItem(QLibItemType _itemType)
        {
            // Only four types can be created; Folder, Search, Unknown and any other value throw.
            // Aliases such as Javascript share the values of the names they mirror, so they take
            // the same branches.
            switch (_itemType)
            {
                case QLibItemType.Question:
                    return new QLibQuestion();
                case QLibItemType.ChoiceList:
                    return new QLibChoiceList();
                case QLibItemType.JavascriptFile:
                    return new QLibJavascriptFile();
                case QLibItemType.IncludeFile:
                    return new QLibIncludeFile();
                default:
                    throw new Exception("Unmanaged item type");
            }
        }

        /// <summary>
        /// Create a list of QLibItems from a DataSet.
        /// </summary>
        /// <param name="_ds"></param>
        /// <returns></returns>
        public List<QLibItem> QLibItemsFromDataSet(DataSet _ds)
        {
            Dictionary<Type, List<QLibItem>> typedObjects = new Dictionary<Type, List<QLibItem>>();

            // The assembly's simple name serves as the namespace prefix, so a table named
            // QLibChoice resolves to that name plus ".QLibChoice".
            string modelNamespace = this.GetType().Assembly.GetName().Name;

            foreach (DataTable dt in _ds.Tables)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // One object is created per row, so each table's type needs a public
                    // parameterless constructor.
                    object obj = Activator.CreateInstance(Type.GetType(modelNamespace + "." + dt.TableName));
                    if (obj != null && obj is QLibItem)
                    {
                        Type type = obj.GetType();
                        foreach (DataColumn col in dt.Columns)
                        {
                            PropertyInfo prop = type.GetProperty(col.ColumnName);
                            // DBNull cells are skipped, leaving the constructor's defaults in
                            // place.
                            if (prop != null && !(row[col] is DBNull))
                            {
                                prop.SetValue(obj, row[col], null);
                            }
                        }

                        // Reapplied after all columns because setters run in the loop can move an
                        // Unmodified object to Modified; this makes the row's state final.
                        if (obj is QLibItem && row["State"] != null && row["State"] != DBNull.Value)
                        {
                            ((QLibItem)obj).State = (QLibItemState)row["State"];
                        }

                        // Objects are grouped by runtime type so the linking passes below can look
                        // each group up directly.
                        if (!typedObjects.ContainsKey(type))
                            typedObjects.Add(type, new List<QLibItem>());
                        typedObjects[type].Add((QLibItem)obj);
                    }
                }
            }

            List<QLibItem> objects = new List<QLibItem>();

            //Resolve all parent/child relations.. This has nothing to do with database foreign keys!
            //Choices
            if (typedObjects.ContainsKey(typeof(QLibChoice)))
            {
                // Texts are matched by ChoiceId equal to the choice ID; a text with no matching
                // choice is not returned anywhere.
                foreach (QLibChoice choice in typedObjects[typeof(QLibChoice)])
                {
                    if (typedObjects.ContainsKey(typeof(QLibChoiceText)))
                    {
                        foreach (QLibChoiceText text in typedObjects[typeof(QLibChoiceText)])
                        {
                            if (text.ChoiceId == choice.ID)
                                choice.ChoiceTexts.Add(text);
                        }
                    }
                }
            }

            //Choicelists
            if (typedObjects.ContainsKey(typeof(QLibChoiceList)))
            {
                // Every list goes into the result here; questions below may take it back out.
                foreach (QLibChoiceList cl in typedObjects[typeof(QLibChoiceList)])
                {
                    if (typedObjects.ContainsKey(typeof(QLibChoice)))
                    {
                        foreach (QLibChoice choice in typedObjects[typeof(QLibChoice)])
                        {
                            if (choice.ChoiceListId == cl.ID)
                                cl.Choices.Add(choice);
                        }
                    }
                    objects.Add(cl);
                }
            }

            //Questions
            if (typedObjects.ContainsKey(typeof(QLibQuestion)))
            {
                foreach (QLibQuestion q in typedObjects[typeof(QLibQuestion)])
                {
                    if (typedObjects.ContainsKey(typeof(QLibQuestionText)))
                    {
                        foreach (QLibQuestionText text in typedObjects[typeof(QLibQuestionText)])
                        {
                            if (text.QuestionId == q.ID)
                                q.QuestionTexts.Add(text);
                        }
                    }
                    //Put QLibChoiceList in QLibQuestion
                    for (int i = objects.Count - 1; i >= 0; i--)
                    {
                        // Searched from the end so RemoveAt is safe; if several lists share the ID
                        // the one added last is taken, and break limits each question to one list.
                        if (objects[i] is QLibChoiceList)
                        {
                            QLibChoiceList cl = (QLibChoiceList)objects[i];
                            // Uses the ChoiceListId getter, which returns the stored ID because no
                            // list is attached yet.
                            if (q.ChoiceListId == cl.ID)
                            {
                                q.ChoiceList = cl;
                                //Remove from global item list
                                objects.RemoveAt(i);
                                break;
                            }
                        }
                    }

                    objects.Add(q);
                }
            }

            //Add jsfiles and includefiles..
            if (typedObjects.ContainsKey(typeof(QLibJavascriptFile)))
            {
                // Files need no linking; the result holds unclaimed lists, then questions, then
                // JavaScript files, then include files.
                foreach (QLibJavascriptFile jsf in typedObjects[typeof(QLibJavascriptFile)])
                {
                    objects.Add(jsf);
                }
            }

            if (typedObjects.ContainsKey(typeof(QLibIncludeFile)))
            {
                foreach (QLibIncludeFile incf in typedObjects[typeof(QLibIncludeFile)])
                {
                    objects.Add(incf);
                }
            }

            return objects;
        }

        #endregion
    }
}
