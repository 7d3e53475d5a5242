#!/usr/bin/env python3
"""Creates an example source database (SQLite) from source-schema.sql with a few rows.

Usage: python3 make-source-db.py PATH   (PATH is replaced if it exists)
"""
import base64
import hashlib
import json
import os
import sqlite3
import sys

HERE = os.path.dirname(os.path.abspath(__file__))


def key_hash(key):
    """The hash the source keeps well-known keys under (MD5, base64 without padding)."""
    return base64.b64encode(hashlib.md5(key.encode("utf-8")).digest()).decode().rstrip("=")


# Text data of activity 4, encrypted with TripleDesCipher (marker character + base64 blob of
# <TextData><TextDataValue Name="RelatedActivity_Text">2</TextDataValue>
# <TextDataValue Name="Title_Text">Report.docx</TextDataValue></TextData>).
ENCRYPTED_TEXT_DATA = ("E" "u2sHy9kBZ8n8fJ6e9ncLgWzNzTZr+EnT0ot76K8QJhOwNPKfzj2q98OP4p6WO4OuWPdJ+klVSMdRodc1iAoD"
                       "D/Yuj4ktfEgGe6ZmFcIooVa5GYXZtYSq9lRcpiJXrLZfus39QcnzjqTXaxXmP2UQ4ZWwVc7Uj7af15gZ8KhPumjM"
                       "OdTtLwLmh5FjtkfMe8sR")


def day(hour, minute=0):
    return "2024-03-04T%02d:%02d:00+01:00" % (hour, minute)


def main(path):
    if os.path.exists(path):
        os.remove(path)
    db = sqlite3.connect(path)
    with open(os.path.join(HERE, "source-schema.sql")) as schema:
        db.executescript(schema.read())

    db.executemany("insert into Timelines values (?,?,?,?,?,?,?,?,?)", [
        (1, "Applications", "Applications", 1, "Applications", "Applications", "", 0, None),
        (2, "ComputerUsage", "Computer usage", 2, "ComputerUsage", "ComputerUsage", "", 0, None),
        (3, "Documents", "Documents", 3, "Documents", "Documents", "", 0, None),
        # Plug-in timelines: their settings are JSON text data; a server timeline's address names a
        # timeline id and the key of its parent (id:key:...).
        (4, "Calendar", "Calendar", 4, "Calendar", "googlecalendar", "", 15,
         '{"CalendarId": "calendar-1", "CalendarName": "Work", "Login": "user@example.org"}'),
        (5, "Applications", "Team applications", 5, "Applications", "server", "1:team-applications:user:0", 60, None),
    ])
    web, files = key_hash("DocumentFolder/WebSite"), key_hash("DocumentFolder/File")
    db.executemany("insert into Folders values (?,?,?,?,?)", [
        (1, 1, "Office", 255, "Office"), (2, 1, "Browsers", 65280, "Browsers"),
        (3, 3, "Web sites", 0, web), (4, 3, "Files", 0, files),
    ])
    usage = ["Active", "Away", "SessionLocked", "PowerOff"]
    # The key hashes of the four well-known computer-usage keys (ComputerUsageKeys.GetKeyHashFromKey).
    usage_keys = ['MAfKEw2BQnT7uwXji861LQ', '/jAY7RjGlyA8qtVjvLosOA', 'iNr64jo5/Q/C9FQ5ZHR4lQ', 'D/S6+g7cwplU2//2UKQhKA']
    db.executemany("insert into Groups values (?,?,?,?,?,?,?,?,?,?,?)", [
        (1, 1, "Word", 255, None, None, 1, None, "winword.exe", 0, 0),
        (2, 1, "Excel", 65280, None, None, 1, None, "excel.exe", 0, 0),
        (3, 1, "Firefox", 16711680, None, None, 2, None, "firefox.exe", 0, 0),
    ] + [(10 + i, 2, name, 0, None, None, None, None, usage_keys[i], 0, 0) for i, name in enumerate(usage)])
    db.executemany("insert into GroupListMembers values (?,?,?)", [(1, 1, 0), (1, 2, 1)])
    db.executemany("insert into Activities values (?,?,?,?,?,?,?,?,?,?)", [
        (1, 1, "Letter.docx", 1, None, day(9), day(9, 30), None, None, None),
        (2, 1, "Budget.xlsx", 2, None, day(9, 30), day(10), None, None, None),
        (3, 1, "Office work", None, 1, day(10), day(11), None, None, None),
        (4, 1, "Report.docx", 1, None, day(11), day(11, 30), ENCRYPTED_TEXT_DATA, None, None),
        (5, 1, "example.org", 3, None, day(11, 30), day(12), '<TextData><TextDataValue Name="Url_Text">https://example.org</TextDataValue></TextData>', None, None),
        (6, 3, "example.org", None, None, day(11, 30), day(12), None, 3, web),
        (7, 3, "Report.docx", None, None, day(11), day(11, 30), None, 4, files),
    ] + [(20 + i, 2, name, 10 + i, None, day(8 + i), day(9 + i), None, None, usage_keys[i]) for i, name in enumerate(usage)])

    state = {
        "SettingsSerialized": {"DatabaseId": "example", "InstanceName": "Default", "IsDefaultInstanceName": True,
                               "TextStyle": 1, "MainWindowWidth": 300, "MainWindowHeight": 700,
                               "FirstDayOfTimeSheetWeek": 1, "TimeSheetWeekOffset": 2},
        "TagShortcutsSerialized": [
            {"Tags": ["Client A", "Design"], "Notes": "", "IsBillable": True, "PinIndex": 0},
            {"Tags": ["Internal"], "Notes": "Meetings", "IsBillable": False, "PinIndex": 1},
        ],
        "LastActiveTagController": {"Name": "Client A"},
        "LastStopwatchTag": {"Tags": ["Client A"], "Notes": "Call"},
        "LastTimerDurations": {"LastDurations": {"Client A": "00:25:00", "Internal": "01:00:00"}},
    }
    db.executemany("insert into StateVariables values (?,?)", [(k, json.dumps(v)) for k, v in state.items()])
    # The last-used data change id, under the key the settings migration asks for (StringResourceLoader id 12923).
    db.execute("insert into StateVariables values ('#12923', '42')")
    sync = {
        "LastPomodoroTag": {"WorkTypedJson": "{\"Tags\":[\"Client A\"]}", "WorkTimerState": "Running",
                            "BreakTypedJson": "{\"Tags\":[\"Break\"]}", "BreakTimerState": "Stopped"},
        "RecentSearches": {"Searches": [{"SearchText": "report", "TimelineId": 1}, {"SearchText": "budget", "TimelineId": 1}]},
        "QuickBooksExportSettings": {"JobItem": "Job", "JobText": "Tag 1", "EmployeeItem": "Employee", "EmployeeText": "User",
                                     "ServiceItemItem": "Item", "ServiceItemText": "Tag 2", "IsItemUnderJob": True,
                                     "PayrollItemItem": "Payroll", "PayrollItemText": "", "NotesItem": "Notes",
                                     "NotesText": "Notes", "BillableItem": "Billable", "Billable": 1},
    }
    # Tag sources: server tags of this source's product type (kept; the settings name none, so 0)
    # and of another one (dropped), a FreshBooks source with its daily time entries, a plain one;
    # caches for two of them.
    instances = [
        (1, "CalendarEventTagSource", "Server tags", {"ServerId": 1, "ProductType": 0}),
        (2, "CalendarEventTagSource", "Other product's server tags", {"ServerId": 2, "ProductType": 1}),
        (3, "BrowserUrlTagSource", "FreshBooks", {"EnableRounding": True, "RoundingPrecisionInMinutes": 15, "GroupByOption": 1,
                                                  "ProjectModelItems": [{"ProjectId": "7", "Name": "Website"}]}),
        (4, "Plain", "Plain", {"Value": "x"}),
    ]
    for doc_id, provider, name, settings in instances:
        sync["TagSource.TagSourceInstanceDocument%d" % doc_id] = {
            "DocumentId": doc_id, "ServiceProviderId": provider, "Name": name, "StartingTags": ["Client A"],
            "IsApprovedTagSource": True, "SerializedSettings": json.dumps(settings)}
    sync["FreshBooksDailyTimeEntryPerProject1"] = {"Date": "2024-03-04", "ProjectId": "7", "PluginOwnedTimeEntryIds": ["e1"]}
    sync["FreshBooksDailyTimeEntryPerProject2"] = {"Date": "2024-03-05", "ProjectId": "7", "PluginOwnedTimeEntryIds": ["e2", "e3"]}
    sync["TagSource.TagSourceInstanceDocumentCache1"] = {"TagSourceInstanceId": 1, "Timestamp": "1",
                                                         "Tags": [{"Tags": ["Client A", "Design"], "Notes": "Review"}]}
    sync["TagSource.TagSourceInstanceDocumentCache3"] = {"TagSourceInstanceId": 3, "Timestamp": "2", "Tags": [{"Tags": ["Website"]}]}
    db.executemany("insert into SyncData values (?,?)", [(k, json.dumps(v)) for k, v in sync.items()])
    db.execute("insert into SYSTEM_SEQUENCES values ('ChangeLog', 42)")

    db.executemany("insert into StatisticsGroups values (?,?,?,?,?,?,?,?)", [
        (1, "Office", 0, 0, None, 0, 0, 1), (2, "Top", 1, 0, None, 0, 0, 1)])
    db.executemany("insert into Statistics values (?,?,?,?,?,?,?)", [
        (1, "Word and Excel", 255, 1, "Group", 1, 1), (2, "Top 5", 0, 1, "Top", 2, 1)])
    db.execute("insert into GroupStatistics values (1, 'Or')")
    db.executemany("insert into GroupStatisticsGroup values (?,?,?,?)", [(1, 1, 1, None), (2, 1, 2, None), (3, 1, None, 2)])
    db.execute("insert into TopStatistics values (2, 5, '1', 1)")

    timesheets = [
        {"Name": "This week", "DateRangeViewSave": {"DateRangeType": 1, "From": 0, "To": 0},
         "RoundViewSave": {"EnableRounding": True, "RoundingPrecision": 15, "RoundingOption": 0, "NeverRoundToZero": True},
         "TimelineSelectViewSave": {"SelectedTimelines": ["1"]}, "Filter": "Client A", "UseTimeFormat": True,
         "TotalByViewSave": 2, "ColumnsViewSave": {"IncludeComments": True, "ColumnTypes": [1, 3, 5]}},
        {"Name": "All", "UseTimeFormat": False, "ColumnsViewSave": {"IncludeComments": False, "ColumnTypes": []},
         "RoundViewSave": {"EnableRounding": False, "RoundingPrecision": 0, "RoundingOption": 0, "NeverRoundToZero": False},
         "TimelineSelectViewSave": {"SelectedTimelines": []}},
    ]
    db.executemany("insert into TimeSheetAppearances values (?)", [(json.dumps(t),) for t in timesheets])
    db.executemany("insert into TagShortcuts values (?)", [
        (json.dumps({"TagGroups": ["Client A, Design"], "Notes": "", "Key": "1"}),),
        (json.dumps({"TagGroups": ["Internal"], "Notes": "Meetings", "Key": "2"}),),
    ])
    db.executemany("insert into servers values (?)", [
        (json.dumps({"ServerId": 1, "Url": "https://server.example.org", "Username": "user", "Password": "secret",
                     "SyncTagsFromServer": True, "ApproveServerTagsType": 1}),),
        (json.dumps({"ServerId": 2, "Url": "https://other.example.org", "Username": "user2", "Password": None,
                     "SyncTagsFromServer": False, "ApproveServerTagsType": 0}),),
    ])
    db.commit()
    db.close()


if __name__ == "__main__":
    if len(sys.argv) != 2:
        sys.exit(__doc__)
    main(sys.argv[1])
