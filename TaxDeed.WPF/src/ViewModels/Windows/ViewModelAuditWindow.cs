/*
 * Builds the data for an audit window. The constructor fetches audit records for the given table
 * names and row ids. BuildTables then groups the records by requested table and turns each
 * record's old and new XML into one item per field. A dictionary shared across all records caches
 * user display names, so each user id is looked up once. Tables that produce no items are left
 * out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;


namespace TaxDeed.WPF.ViewModels.Windows
{
	internal class ViewModelAuditWindow : ViewModelBase, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private ObservableCollection<AuditTable> _tables;
		public ObservableCollection<AuditTable> Tables
		{
			get
			{
				return _tables;
			}
			set
			{
				_tables = value;
				PropertyChanged(this, new PropertyChangedEventArgs("Tables"));
			}
		}

		public ViewModelAuditWindow(Dictionary<string, List<Int64>> tables)
		{
			// The dictionary's keys are the table names to show; its values are the row ids passed
			// to the audit query.
			BuildTables(ServiceAgent.ServiceLocator.RecentCaseService.GetAuditsByTableNameAndIds(tables), tables.Select(x => x.Key));
		}

		private void BuildTables(IEnumerable<Audit> audits, IEnumerable<string> tables)
		{
			Dictionary<Int64, String> names = new Dictionary<Int64, String>();
			ObservableCollection<AuditTable> Results = new ObservableCollection<AuditTable>();
			foreach (string name in tables)
			{
				// Table names match regardless of case because both sides are upper-cased; an
				// audit for "approvallevel" falls under the key "ApprovalLevel". The ToList forces
				// the lazy item queries to run here.
				var items = audits.Where(x => x.TableName.ToUpper() == name.ToUpper()).SelectMany(x => GetAuditItems(x, name, names)).ToList();
				if (items.Count > 0)
				{
					Results.Add(new AuditTable { TableName = name, Items = items });
				}
			}
			// The field is set directly, so no PropertyChanged is raised; this happens during
			// construction.
			_tables = Results;
		}

		private IEnumerable<AuditItem> GetAuditItems(Audit item, String tableName, Dictionary<Int64, String> names)
		{
			IEnumerable<AuditItem> Results = new List<AuditItem>();
			IEnumerable<XElement> oldValues = GetXElementFromString(item.OldValue, tableName);
			IEnumerable<XElement> newValues = GetXElementFromString(item.NewValue, tableName);
			// If neither the old nor the new value has any XML, the record adds no items.
			if (oldValues != null || newValues != null)
			{
				// A user id of 0 or less gets an empty name. An id with no matching user shows as
				// "unknown: userid = 7", for example.
				if (item.CreateByUserId > 0 && !names.ContainsKey(item.CreateByUserId))
				{
					User user = Singleton.GetUserByID(item.CreateByUserId);
					String displayName = string.Format("unknown: userid = {0}", item.CreateByUserId);
					if (user != null)
					{
						displayName = user.UserName.NullSafeTrim();
					}
					names.Add(item.CreateByUserId, displayName);
				}
				String userName = item.CreateByUserId > 0 ? names[item.CreateByUserId] : string.Empty;
				String displayHeader = GetTableDisplayHeader(tableName, oldValues, newValues);
				// For example: "2024-01-02 10:00:00 : Owner - A - 15 - Update - jdoe", where the
				// header is followed by the row id, the action and the user name.
				String auditDisplay = item.CreateDate.ToString("yyyy-MM-dd HH:mm:ss") + " : " + displayHeader + item.TableId.GetValueOrDefault() + " - " + item.Action + " - " + userName;
				// For an update, each item is keyed by an old field. If a field exists only in the
				// new XML it is not shown, and if an old field is missing from the new XML,
				// its new value is left null.
				if (oldValues != null && newValues != null && oldValues.Count() > 0 && newValues.Count() > 0)
				{
						// For an update, AuditDisplay also lists every old field name, for example
						// " - Code, Description".
						Results = oldValues.Select(x => new AuditItem { Field = x.Name.LocalName, From = x.Value, To = newValues.FirstOrDefault(y => y.Name == x.Name)?.Value, Id = item.TableId ?? 0, AuditDisplay = auditDisplay + " - " + string.Join(", ", oldValues.Select(y => y.Name.LocalName).ToArray()) });
				}
				else if (oldValues != null)
				{
						// With only old XML, items carry From and leave To null; with only new
						// XML, the reverse.
						Results = oldValues.Select(x => new AuditItem { Field = x.Name.LocalName, From = x.Value, Id = item.TableId ?? 0, AuditDisplay = auditDisplay });
				}
				else if (newValues != null)
				{
						Results = newValues.Select(x => new AuditItem { Field = x.Name.LocalName, To = x.Value, Id = item.TableId ?? 0, AuditDisplay = auditDisplay});
				}
			}
			return Results;
		}

		private string GetTableDisplayHeader(String tableName, IEnumerable<XElement> oldValues, IEnumerable<XElement> newValues)
		{
			string Results = "";
			// The header prefers the new values and falls back to the old ones.
			var rows = newValues ?? oldValues;
			if (rows == null)
				return "";
			switch (tableName.NullSafeTrimToLower())
			{
				case "party":
					{
						String partyTypeDescription = "";
						// For party rows, a party type description is looked up only when
						// partytypeid parses to a positive number; a value that fails to parse
						// stays 0 and is skipped.
						String partyTypeValue = rows.FirstOrDefault(t => t.Name.LocalName.NullSafeTrimToLower() == "partytypeid")?.Value.NullSafeTrim();
						if (!partyTypeValue.IsEmpty())
						{
							long partyTypeId = 0L;
							long.TryParse(partyTypeValue, out partyTypeId);
							if (partyTypeId > 0)
							{
								var partyType = Singleton.PartyTypes.FirstOrDefault(t => t.Id == partyTypeId);
								if (partyType != null && partyType.Id == partyTypeId)
									partyTypeDescription = partyType.Description;
							}
						}

						String name = rows.FirstOrDefault(t => t.Name.LocalName.NullSafeTrimToLower() == "partyname")?.Value.NullSafeTrim();
						// The result is "description - name", or just one of them if the other is
						// empty. For example, "Owner" and "A" give "Owner - A".
						Results = partyTypeDescription;
						if (!name.IsEmpty() && !Results.IsEmpty())
							Results += " - ";
						Results += name;
					}
					break;
				case "case":
					// Case rows show the case number passed through Left(50); all other tables use
					// the description field the same way.
					Results = rows.FirstOrDefault(t => t.Name != null && t.Name.LocalName.NullSafeTrimToLower() == "casenumber")?.Value.Left(50);
					break;
				case "document":
				case "casefee":
				case "note":
				case "task":
				case "claim":
				default:
					Results = rows.FirstOrDefault(t => t.Name != null && t.Name.LocalName.NullSafeTrimToLower() == "description")?.Value.Left(50);
					break;
			}
			// A non-empty header gets " - " appended, so the row id follows it in the display
			// line.
			if (!Results.IsEmpty())
				Results += " - ";
			return Results;

		}

		private IEnumerable<XElement> GetXElementFromString(string values, String tableName)
		{
			if (!string.IsNullOrWhiteSpace(values))
			{
				using (var stringReader = new StringReader(values))
				{
					// Returns the child elements of the root, leaving out any element named like
					// the table. Null or whitespace input returns null.
					return XElement.Load(System.Xml.XmlReader.Create(stringReader)).Elements().Where(x => x.Name != tableName).ToList();
				}
			}
			return null;
		}

	}
}
