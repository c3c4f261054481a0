/*
 * Converts a gantt project to and from two XML layouts: the view's own layout (ProjectXml) and the
 * MS Project interchange layout (MsProjectXml). C1GanttViewStorage uses ProjectXml with files.
 * Save and Export build one XElement tree and write it through an XmlWriter that leaves the
 * caller's stream open. Load and Import each make two passes over tasks: the first creates and
 * adds every task, the second adds links, so a link may point to a task further down. Task IDs are
 * kept or assigned when the task collection inserts it, and links and assignments then refer to
 * those IDs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using C1.WPF.GanttView;

namespace C1.GanttView
{
    /// <summary>
    /// Saves a project (tasks, links, resources, calendars and schedule settings) as XML and
    /// loads it back.
    /// </summary>
    public static class ProjectXml
    {
        /// <summary>
        /// The invariant culture and the "s" (sortable) date format make numbers and dates
        /// round-trip whatever the user's culture is.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Writes the project and its schedule settings to <paramref name="stream"/>.
        /// </summary>
        public static void Save(Project project, ScheduleSettings schedule, Stream stream)
        {
            // Enum values become attribute text through ToString, so they are written by name and
            // read back with Enum.Parse; DefaultDaysOff is cast to int and read back the same way.
            // The default work week gets no name, while each custom calendar's week passes itself
            // as the named week, so it also carries Name, StartDate and FinishDate.
            var root = new XElement("C1GanttView",
                new XElement("Project",
                    new XAttribute("ScheduleFrom", project.ScheduleFrom),
                    new XAttribute("StartDate", project.StartDate.ToString("s", Inv)),
                    new XAttribute("FinishDate", project.FinishDate.ToString("s", Inv))),
                new XElement("Schedule",
                    new XAttribute("HoursPerDay", schedule.HoursPerDay.ToString(Inv)),
                    new XAttribute("HoursPerWeek", schedule.HoursPerWeek.ToString(Inv)),
                    new XAttribute("DaysPerMonth", schedule.DaysPerMonth),
                    new XAttribute("DefaultDaysOff", (int)schedule.DefaultDaysOff),
                    new XAttribute("Culture", schedule.CultureCode),
                    WriteWeek("DefaultWorkWeek", schedule.DefaultWorkWeek, null),
                    new XElement("CalendarExceptions", schedule.CalendarExceptions.Select(WriteException)),
                    new XElement("CustomCalendars", schedule.CustomCalendars.Select(c =>
                        new XElement("Calendar", new XAttribute("Name", c.Name ?? ""), new XAttribute("HonorDefaultExceptions", c.HonorDefaultExceptions),
                            new XElement("WorkWeeks", c.WorkWeeks.Select(w => WriteWeek("WorkWeek", w, w))),
                            new XElement("CalendarExceptions", c.CalendarExceptions.Select(WriteException)))))),
                new XElement("Resources", project.Resources.Select(r =>
                    new XElement("Resource", new XAttribute("ID", r.ID), new XAttribute("Name", r.Name ?? ""), new XAttribute("Cost", r.Cost.ToString(Inv))))),
                new XElement("Tasks", project.Tasks.Select(WriteTask)));
            // CloseOutput is false, so the stream stays with the caller; disposing the writer
            // flushes the document into it.
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
                new XDocument(root).Save(writer);
        }

        /// <summary>
        /// Replaces the project and the schedule settings with those read from <paramref name="stream"/>.
        /// </summary>
        public static void Load(Project project, ScheduleSettings schedule, Stream stream)
        {
            // The whole stream is parsed first, and a root element with any other name is rejected
            // before the project or schedule is touched.
            var root = XDocument.Load(stream).Root;
            if (root == null || root.Name != "C1GanttView")
                throw new FormatException("The file is not a saved gantt view project.");
            // A missing Project element leaves the project's settings as they are. If the element
            // is present, every attribute is required: Enum.Parse and DateTime.Parse throw on a
            // missing (null) value.
            var p = root.Element("Project");
            if (p != null)
            {
                project.ScheduleFrom = (ScheduleFrom)Enum.Parse(typeof(ScheduleFrom), (string)p.Attribute("ScheduleFrom"));
                // The Project date setters throw ArgumentOutOfRangeException for years outside
                // 1900 to 2100.
                project.StartDate = DateTime.Parse((string)p.Attribute("StartDate"), Inv);
                project.FinishDate = DateTime.Parse((string)p.Attribute("FinishDate"), Inv);
            }
            // A missing Schedule element leaves the schedule unchanged. Its CalendarExceptions and
            // CustomCalendars children are enumerated directly, and Save always writes both.
            var s = root.Element("Schedule");
            if (s != null)
            {
                schedule.HoursPerDay = double.Parse((string)s.Attribute("HoursPerDay"), Inv);
                schedule.HoursPerWeek = double.Parse((string)s.Attribute("HoursPerWeek"), Inv);
                // The explicit int and bool conversions of XAttribute throw when the attribute is
                // missing.
                schedule.DaysPerMonth = (int)s.Attribute("DaysPerMonth");
                schedule.DefaultDaysOff = (WeekDays)(int)s.Attribute("DefaultDaysOff");
                schedule.CultureCode = (int)s.Attribute("Culture");
                // The default week is filled in place rather than replaced. Its element has no
                // Name, so ReadWeek updates only its days.
                ReadWeek(s.Element("DefaultWorkWeek"), schedule.DefaultWorkWeek);
                // Each collection is cleared before it is filled, so Load replaces the content
                // instead of appending to it.
                schedule.CalendarExceptions.Clear();
                foreach (var e in s.Element("CalendarExceptions").Elements())
                    schedule.CalendarExceptions.Add(ReadException(e));
                schedule.CustomCalendars.Clear();
                foreach (var c in s.Element("CustomCalendars").Elements())
                {
                    // The name is read as written, so the empty name Save uses for a null calendar
                    // name comes back as an empty string.
                    var calendar = new CustomCalendar { Name = (string)c.Attribute("Name"), HonorDefaultExceptions = (bool)c.Attribute("HonorDefaultExceptions") };
                    foreach (var w in c.Element("WorkWeeks").Elements())
                    {
                        // Each saved week carries a Name, so ReadWeek also restores its name and
                        // date range.
                        var week = new WorkWeek();
                        ReadWeek(w, week);
                        calendar.WorkWeeks.Add(week);
                    }
                    foreach (var e in c.Element("CalendarExceptions").Elements())
                        calendar.CalendarExceptions.Add(ReadException(e));
                    // The calendars are complete before any task is read, which ReadTask needs to
                    // resolve a task's Calendar by name.
                    schedule.CustomCalendars.Add(calendar);
                }
            }
            // Save always writes the Resources element, and Load enumerates it without a null
            // check. Resource IDs are taken from the file.
            project.Resources.Clear();
            foreach (var r in root.Element("Resources").Elements())
                project.Resources.Add(new Resource { ID = (int)r.Attribute("ID"), Name = (string)r.Attribute("Name"), Cost = double.Parse((string)r.Attribute("Cost"), Inv) });
            // TaskCollection keeps a task's ID when it is positive, so saved IDs survive and the
            // predecessors that name them still match.
            project.Tasks.Clear();
            // Each task is paired with its element so that its Predecessor children can be read
            // after every task exists.
            var links = new List<KeyValuePair<Task, XElement>>();
            foreach (var t in root.Element("Tasks").Elements())
            {
                // ReadTask runs while the task has no Project, so its Duration comes from the
                // plain calendar span between Start and Finish.
                var task = ReadTask(t, schedule);
                // Adding the task assigns its Project. The Finish re-assignment below then
                // recomputes Duration through the project's Schedule, if one is set.
                project.Tasks.Add(task);
                // In the project, the duration counts its working days.
                task.Finish = task.Finish;
                // Adding a Predecessor later calls OnLinksChanged, which can move an automatic
                // task's Start later than the saved value. The Lag is read as days.
                links.Add(new KeyValuePair<Task, XElement>(task, t));
            }
            // Links are added once every task is in, so that a link may name a later task.
            foreach (var pair in links)
                foreach (var l in pair.Value.Elements("Predecessor"))
                    pair.Key.Predecessors.Add(new Predecessor((int)l.Attribute("TaskID"),
                        (PredecessorType)Enum.Parse(typeof(PredecessorType), (string)l.Attribute("Type")), double.Parse((string)l.Attribute("Lag"), Inv)));
        }

        /// <summary>
        /// Optional values (dates, calendar, resources, notes, parts) are written only when set,
        /// and ReadTask treats a missing one as null. Links refer to predecessors by task ID.
        /// </summary>
        private static XElement WriteTask(Task t)
        {
            var e = new XElement("Task",
                new XAttribute("ID", t.ID),
                new XAttribute("Name", t.Name ?? ""),
                new XAttribute("Mode", t.Mode),
                new XAttribute("OutlineLevel", t.OutlineLevel),
                new XAttribute("Duration", t.Duration.ToString(Inv)),
                new XAttribute("DurationUnits", t.DurationUnits),
                new XAttribute("PercentComplete", t.PercentComplete.ToString(Inv)),
                new XAttribute("ConstraintType", t.ConstraintType),
                new XAttribute("Inactive", t.Inactive));
            // The marker lets ReadTask recreate the BlankTask type. Tasks without it load as plain
            // Task.
            if (t is BlankTask)
                e.Add(new XAttribute("Blank", true));
            // A null date produces no attribute, and ReadDate turns a missing attribute back into
            // null.
            AddDate(e, "Start", t.Start);
            AddDate(e, "Finish", t.Finish);
            AddDate(e, "Deadline", t.Deadline);
            AddDate(e, "ConstraintDate", t.ConstraintDate);
            if (t.Calendar != null)
                e.Add(new XAttribute("Calendar", t.Calendar.Name ?? ""));
            if (!string.IsNullOrEmpty(t.ResourceNames))
                e.Add(new XAttribute("ResourceNames", t.ResourceNames));
            if (!string.IsNullOrEmpty(t.Notes))
                e.Add(new XElement("Notes", t.Notes));
            // PartDates are written in list order, one Date element each, and are read back in the
            // same order.
            if (t.Parts != null)
                e.Add(new XElement("Parts", t.Parts.PartDates.Select(d => new XElement("Date", d.ToString("s", Inv)))));
            foreach (var p in t.Predecessors)
                e.Add(new XElement("Predecessor", new XAttribute("TaskID", p.PredecessorTaskID), new XAttribute("Type", p.PredecessorType), new XAttribute("Lag", p.Lag.ToString(Inv))));
            return e;
        }

        /// <summary>
        /// The order of assignments matters because the Start, Duration and Finish setters
        /// recompute one another.
        /// </summary>
        private static Task ReadTask(XElement e, ScheduleSettings schedule)
        {
            // A missing Blank attribute converts to a null bool?, which is not true, so the result
            // is a plain Task.
            var t = (bool?)e.Attribute("Blank") == true ? new BlankTask() : new Task();
            t.ID = (int)e.Attribute("ID");
            t.Name = (string)e.Attribute("Name");
            t.OutlineLevel = (int)e.Attribute("OutlineLevel");
            // DurationUnits is set before any schedule value because the setters convert durations
            // with _durationUnits.
            t.DurationUnits = (DurationUnits)Enum.Parse(typeof(DurationUnits), (string)e.Attribute("DurationUnits"));
            // The task has no Project yet, so switching to Automatic does not fill in a start
            // date.
            t.Mode = (TaskMode)Enum.Parse(typeof(TaskMode), (string)e.Attribute("Mode"));
            // Duration is still 0 here, so setting Start only stores the start.
            t.Start = ReadDate(e, "Start");
            // With a start present, this sets Finish to start plus the duration. For example, 1.5
            // Days gives start plus 36 hours.
            t.Duration = double.Parse((string)e.Attribute("Duration"), Inv);
            // The saved Finish replaces the computed one, and Duration is recomputed from the
            // span. If the attribute is missing, Finish becomes null and Duration keeps the value
            // just read.
            t.Finish = ReadDate(e, "Finish");
            // The setter clamps the value to 0..1.
            t.PercentComplete = double.Parse((string)e.Attribute("PercentComplete"), Inv);
            t.ConstraintType = (ConstraintType)Enum.Parse(typeof(ConstraintType), (string)e.Attribute("ConstraintType"));
            t.ConstraintDate = ReadDate(e, "ConstraintDate");
            t.Deadline = ReadDate(e, "Deadline");
            t.Inactive = (bool)e.Attribute("Inactive");
            t.ResourceNames = (string)e.Attribute("ResourceNames");
            t.Notes = (string)e.Element("Notes");
            // The name is looked up in the custom calendars that were loaded before the tasks.
            var calendar = (string)e.Attribute("Calendar");
            if (calendar != null)
                t.Calendar = schedule.CustomCalendars[calendar];
            // Parts are created only when the element exists, so a task saved without parts keeps
            // a null Parts.
            var parts = e.Element("Parts");
            if (parts != null)
            {
                t.Parts = new TaskParts();
                t.Parts.PartDates.AddRange(parts.Elements().Select(d => DateTime.Parse(d.Value, Inv)));
            }
            return t;
        }

        /// <summary>
        /// Writes one Day element for each index from 0 to 6. Each holds the day's kind and its
        /// non-empty intervals. Name and dates are added only for a named week.
        /// </summary>
        private static XElement WriteWeek(string name, BaseWorkWeek week, WorkWeek named)
        {
            var e = new XElement(name);
            if (named != null)
                e.Add(new XAttribute("Name", named.Name ?? ""), new XAttribute("StartDate", named.StartDate.ToString("s", Inv)), new XAttribute("FinishDate", named.FinishDate.ToString("s", Inv)));
            for (int d = 0; d < 7; d++)
            {
                var day = week.GetTimes(d);
                var de = WriteTimes(new XElement("Day", new XAttribute("DayOfWeek", d), new XAttribute("Kind", day.DayTimesKind)), day);
                e.Add(de);
            }
            return e;
        }

        /// <summary>
        /// Days are matched by their DayOfWeek index, so a day missing from the element keeps its
        /// current times. Name and dates are read only when the target is a WorkWeek and the
        /// element has a Name.
        /// </summary>
        private static void ReadWeek(XElement e, BaseWorkWeek week)
        {
            var named = week as WorkWeek;
            if (named != null && e.Attribute("Name") != null)
            {
                named.Name = (string)e.Attribute("Name");
                named.StartDate = DateTime.Parse((string)e.Attribute("StartDate"), Inv);
                named.FinishDate = DateTime.Parse((string)e.Attribute("FinishDate"), Inv);
            }
            foreach (var de in e.Elements("Day"))
            {
                var day = week.GetTimes((int)de.Attribute("DayOfWeek"));
                day.DayTimesKind = (DayTimesKind)Enum.Parse(typeof(DayTimesKind), (string)de.Attribute("Kind"));
                ReadTimes(de, day);
            }
        }

        /// <summary>
        /// A calendar exception is written like a day: its own attributes, then its intervals
        /// through WriteTimes.
        /// </summary>
        private static XElement WriteException(CalendarException x)
        {
            return WriteTimes(new XElement("Exception",
                new XAttribute("Name", x.Name ?? ""),
                new XAttribute("StartDate", x.StartDate.ToString("s", Inv)),
                new XAttribute("FinishDate", x.FinishDate.ToString("s", Inv)),
                new XAttribute("Workday", x.Workday),
                new XAttribute("LimitedBy", x.LimitedBy),
                new XAttribute("Occurrences", x.NumberOfOccurrences)), x);
        }

        /// <summary>
        /// Every attribute is required. LimitedBy is parsed by name, and the intervals are read
        /// after the object is built.
        /// </summary>
        private static CalendarException ReadException(XElement e)
        {
            var x = new CalendarException
            {
                Name = (string)e.Attribute("Name"),
                StartDate = DateTime.Parse((string)e.Attribute("StartDate"), Inv),
                FinishDate = DateTime.Parse((string)e.Attribute("FinishDate"), Inv),
                Workday = (bool)e.Attribute("Workday"),
                LimitedBy = (ExceptionLimitedBy)Enum.Parse(typeof(ExceptionLimitedBy), (string)e.Attribute("LimitedBy")),
                NumberOfOccurrences = (int)e.Attribute("Occurrences")
            };
            ReadTimes(e, x);
            return x;
        }

        /// <summary>
        /// Empty intervals are left out and times are written as 24-hour HH:mm. ReadTimes therefore
        /// refills slots from 0, which closes up any gap between the kept intervals.
        /// </summary>
        private static XElement WriteTimes(XElement e, WorkingTimes times)
        {
            foreach (var i in times.Intervals.Where(i => !i.Empty))
                e.Add(new XElement("Interval", new XAttribute("From", i.From.ToString("HH:mm", Inv)), new XAttribute("To", i.To.ToString("HH:mm", Inv))));
            return e;
        }

        private static void ReadTimes(XElement e, WorkingTimes times)
        {
            // At most five intervals are read, each into the next slot starting at 0. Slots beyond
            // those read keep their previous values.
            int n = 0;
            foreach (var i in e.Elements("Interval").Take(5))
            {
                // "13:30" parses to a TimeSpan of 13 h 30 min, which is added to the DateTime of
                // year 1, day 1 to give a time-of-day value.
                times.Intervals[n].From = new DateTime(1, 1, 1) + TimeSpan.Parse((string)i.Attribute("From"), Inv);
                times.Intervals[n].To = new DateTime(1, 1, 1) + TimeSpan.Parse((string)i.Attribute("To"), Inv);
                n++;
            }
        }

        /// <summary>
        /// Leaves the attribute out when the value is null.
        /// </summary>
        private static void AddDate(XElement e, string name, DateTime? value)
        {
            if (value.HasValue)
                e.Add(new XAttribute(name, value.Value.ToString("s", Inv)));
        }

        /// <summary>
        /// Returns null when the attribute is absent. Otherwise it parses the invariant-culture
        /// text and throws on malformed input.
        /// </summary>
        private static DateTime? ReadDate(XElement e, string name)
        {
            var a = (string)e.Attribute(name);
            return a == null ? (DateTime?)null : DateTime.Parse(a, Inv);
        }
    }

    /// <summary>
    /// Reads and writes the XML interchange format of Microsoft Project: the tasks (outline,
    /// dates, durations, progress, constraints, deadlines, notes), their links, the resources and
    /// the resource assignments.
    /// </summary>
    public static class MsProjectXml
    {
        /// <summary>
        /// Every element lookup and every written element uses this namespace, so elements outside
        /// it are not found.
        /// </summary>
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/project";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Adds the tasks and resources of an MS Project XML file to the project; with
        /// <paramref name="clear"/> the project's tasks and resources are removed first.
        /// </summary>
        public static void Import(Project project, Stream stream, bool clear)
        {
            // Only a root named Project in the MS Project namespace is accepted.
            var root = XDocument.Load(stream).Root;
            if (root == null || root.Name != Ns + "Project")
                throw new FormatException("The file is not an MS Project XML file.");
            // Without clear, imported tasks are appended. Their ID is 0, so TaskCollection gives
            // each the highest existing ID plus one.
            if (clear)
            {
                project.Tasks.Clear();
                project.Resources.Clear();
            }
            // Project start and finish are optional, and the Project setters reject years outside
            // 1900 to 2100.
            var start = (string)root.Element(Ns + "StartDate");
            if (start != null)
                project.StartDate = DateTime.Parse(start, Inv);
            var finish = (string)root.Element(Ns + "FinishDate");
            if (finish != null)
                project.FinishDate = DateTime.Parse(finish, Inv);
            // Only the value "0" means scheduling from the finish. A missing element or any other
            // value means scheduling from the start.
            project.ScheduleFrom = (string)root.Element(Ns + "ScheduleFromStart") == "0" ? ScheduleFrom.ProjectFinishDate : ScheduleFrom.ProjectStartDate;

            // Maps each MS resource UID to its new Resource so that assignments can be resolved
            // later. Resources without a name are skipped, and so are any assignments to them.
            var resources = new Dictionary<string, Resource>();
            var resourceRoot = root.Element(Ns + "Resources");
            if (resourceRoot != null)
                foreach (var r in resourceRoot.Elements(Ns + "Resource"))
                {
                    var name = (string)r.Element(Ns + "Name");
                    if (string.IsNullOrEmpty(name))
                        continue;
                    // Without an ID element, the resource is numbered after those already present;
                    // for example, 3 existing resources make it 4.
                    var resource = new Resource { ID = (int?)r.Element(Ns + "ID") ?? project.Resources.Count + 1, Name = name };
                    project.Resources.Add(resource);
                    resources[(string)r.Element(Ns + "UID")] = resource;
                }

            // Maps MS task UIDs to the new tasks for the link and assignment passes. With a
            // duplicate UID, the later task wins.
            var byUid = new Dictionary<string, Task>();
            var links = new List<KeyValuePair<Task, XElement>>();
            var taskRoot = root.Element(Ns + "Tasks");
            if (taskRoot != null)
                foreach (var t in taskRoot.Elements(Ns + "Task"))
                {
                    // UID 0 is the project summary task.
                    if ((string)t.Element(Ns + "UID") == "0" || (string)t.Element(Ns + "IsNull") == "1")
                        continue;
                    // The task has ID 0 and no Project until it is added below.
                    var task = new Task { Name = (string)t.Element(Ns + "Name") };
                    task.OutlineLevel = (int?)t.Element(Ns + "OutlineLevel") ?? 1;
                    task.Mode = (string)t.Element(Ns + "Manual") == "1" ? TaskMode.Manual : TaskMode.Automatic;
                    // A missing DurationFormat defaults to 7, which ToUnits maps to Days.
                    task.DurationUnits = ToUnits((int?)t.Element(Ns + "DurationFormat") ?? 7);
                    var taskStart = (string)t.Element(Ns + "Start");
                    var taskFinish = (string)t.Element(Ns + "Finish");
                    // Start and Finish are set first, but a Duration element then moves Finish to
                    // start plus that duration, so the duration wins over the file's finish.
                    if (taskStart != null)
                        task.Start = DateTime.Parse(taskStart, Inv);
                    if (taskFinish != null)
                        task.Finish = DateTime.Parse(taskFinish, Inv);
                    var duration = (string)t.Element(Ns + "Duration");
                    // The xs:duration text gives working hours; for example, 16 hours becomes 16 /
                    // 8 = 2 Days.
                    if (duration != null)
                        task.Duration = ToDuration(XmlConvert.ToTimeSpan(duration).TotalHours, task.DurationUnits);
                    // MS Project stores a whole percent, so 50 becomes 0.5.
                    task.PercentComplete = ((int?)t.Element(Ns + "PercentComplete") ?? 0) / 100.0;
                    task.ConstraintType = ToConstraint((int?)t.Element(Ns + "ConstraintType") ?? 0);
                    var constraintDate = (string)t.Element(Ns + "ConstraintDate");
                    // The constraint date is kept only for constraints that have one; ASAP, ALAP
                    // and unknown codes all map to Default.
                    if (constraintDate != null && task.ConstraintType != ConstraintType.Default)
                        task.ConstraintDate = DateTime.Parse(constraintDate, Inv);
                    var deadline = (string)t.Element(Ns + "Deadline");
                    if (deadline != null)
                        task.Deadline = DateTime.Parse(deadline, Inv);
                    task.Notes = (string)t.Element(Ns + "Notes");
                    // Only an explicit "0" makes the task inactive; a missing Active element
                    // counts as active.
                    task.Inactive = (string)t.Element(Ns + "Active") == "0";
                    // Adding assigns the task's ID and Project. The Duration re-assignment that
                    // follows then recomputes Finish through the project's Schedule.
                    project.Tasks.Add(task);
                    // In the project, the duration counts its working days.
                    task.Duration = task.Duration;
                    byUid[(string)t.Element(Ns + "UID")] = task;
                    links.Add(new KeyValuePair<Task, XElement>(task, t));
                }

            // Links are read after all tasks exist. A link to a UID that was not imported (the
            // summary task, a null task or an unknown UID) is skipped.
            foreach (var pair in links)
                foreach (var l in pair.Value.Elements(Ns + "PredecessorLink"))
                {
                    Task pred;
                    if (!byUid.TryGetValue((string)l.Element(Ns + "PredecessorUID"), out pred))
                        continue;
                    // Lag is in tenths of a minute; a working day is 8 hours.
                    double lagDays = ((int?)l.Element(Ns + "LinkLag") ?? 0) / 10.0 / 60.0 / 8.0;
                    // For example, LinkLag 9600 gives 9600 / 10 / 60 / 8 = 2 days. A missing Type
                    // defaults to 1, finish-to-start. The link stores the predecessor's new ID,
                    // and adding it can move the task's Start.
                    pair.Key.Predecessors.Add(new Predecessor(pred.ID, ToLinkType((int?)l.Element(Ns + "Type") ?? 1), lagDays));
                }

            // Each assignment appends its resource name to the task's comma-separated
            // ResourceNames; two assignments give "A,B". Assignments whose task or resource was
            // not imported are skipped.
            var assignmentRoot = root.Element(Ns + "Assignments");
            if (assignmentRoot != null)
                foreach (var a in assignmentRoot.Elements(Ns + "Assignment"))
                {
                    Task task;
                    Resource resource;
                    if (byUid.TryGetValue((string)a.Element(Ns + "TaskUID"), out task) && resources.TryGetValue((string)a.Element(Ns + "ResourceUID"), out resource))
                        task.ResourceNames = string.IsNullOrEmpty(task.ResourceNames) ? resource.Name : task.ResourceNames + "," + resource.Name;
                }
        }

        /// <summary>
        /// Writes the project's tasks, links and resources as MS Project XML.
        /// </summary>
        public static void Export(Project project, Stream stream)
        {
            // MS UIDs are numbered from 1 in list order, and the MS ID is the task's list position
            // plus one. The uids map lets links and assignments translate task IDs to UIDs.
            var tasks = new XElement(Ns + "Tasks");
            int uid = 1;
            var uids = new Dictionary<int, int>();
            foreach (var t in project.Tasks)
                uids[t.ID] = uid++;
            foreach (var t in project.Tasks)
            {
                // A task with zero duration is flagged as a milestone.
                var e = new XElement(Ns + "Task",
                    new XElement(Ns + "UID", uids[t.ID]),
                    new XElement(Ns + "ID", project.Tasks.IndexOf(t) + 1),
                    new XElement(Ns + "Name", t.Name ?? ""),
                    new XElement(Ns + "Manual", t.Mode == TaskMode.Manual ? 1 : 0),
                    new XElement(Ns + "OutlineLevel", t.OutlineLevel),
                    new XElement(Ns + "Summary", t.Summary ? 1 : 0),
                    new XElement(Ns + "Milestone", t.Duration == 0 ? 1 : 0),
                    new XElement(Ns + "Active", t.Inactive ? 0 : 1));
                if (t.Start.HasValue)
                    e.Add(new XElement(Ns + "Start", t.Start.Value.ToString("s", Inv)));
                if (t.Finish.HasValue)
                    e.Add(new XElement(Ns + "Finish", t.Finish.Value.ToString("s", Inv)));
                // For example, 2 Days becomes an xs:duration of 16 hours, and a PercentComplete of
                // 0.5 becomes 50.
                e.Add(new XElement(Ns + "Duration", XmlConvert.ToString(TimeSpan.FromHours(ToHours(t.Duration, t.DurationUnits)))),
                    new XElement(Ns + "DurationFormat", FromUnits(t.DurationUnits)),
                    new XElement(Ns + "PercentComplete", (int)Math.Round(t.PercentComplete * 100)),
                    new XElement(Ns + "ConstraintType", FromConstraint(t.ConstraintType)));
                if (t.ConstraintDate.HasValue)
                    e.Add(new XElement(Ns + "ConstraintDate", t.ConstraintDate.Value.ToString("s", Inv)));
                if (t.Deadline.HasValue)
                    e.Add(new XElement(Ns + "Deadline", t.Deadline.Value.ToString("s", Inv)));
                if (!string.IsNullOrEmpty(t.Notes))
                    e.Add(new XElement(Ns + "Notes", t.Notes));
                // Links to IDs not found in the task list are left out. Lag days become tenths of
                // a minute, so 1.5 days gives 1.5 * 8 * 60 * 10 = 7200. LagFormat 7 marks the lag
                // as days.
                foreach (var p in t.Predecessors)
                {
                    int predUid;
                    if (!uids.TryGetValue(p.PredecessorTaskID, out predUid))
                        continue;
                    e.Add(new XElement(Ns + "PredecessorLink",
                        new XElement(Ns + "PredecessorUID", predUid),
                        new XElement(Ns + "Type", FromLinkType(p.PredecessorType)),
                        new XElement(Ns + "LinkLag", (int)Math.Round(p.Lag * 8 * 60 * 10)),
                        new XElement(Ns + "LagFormat", 7)));
                }
                tasks.Add(e);
            }
            // Resource UIDs are numbered from 1 and recorded by name. With a duplicate name, the
            // later resource's UID wins.
            var resources = new XElement(Ns + "Resources");
            var assignments = new XElement(Ns + "Assignments");
            int ruid = 1;
            var resourceUids = new Dictionary<string, int>();
            foreach (var r in project.Resources)
            {
                resourceUids[r.Name ?? ""] = ruid;
                resources.Add(new XElement(Ns + "Resource", new XElement(Ns + "UID", ruid), new XElement(Ns + "ID", r.ID), new XElement(Ns + "Name", r.Name ?? "")));
                ruid++;
            }
            int auid = 1;
            // ResourceNames is split on commas and semicolons and each name is trimmed; names with
            // no matching resource produce no assignment. Assignment UIDs are numbered from 1.
            foreach (var t in project.Tasks.Where(t => !string.IsNullOrEmpty(t.ResourceNames)))
                foreach (var name in t.ResourceNames.Split(',', ';').Select(n => n.Trim()))
                {
                    int resourceUid;
                    if (resourceUids.TryGetValue(name, out resourceUid))
                        assignments.Add(new XElement(Ns + "Assignment", new XElement(Ns + "UID", auid++), new XElement(Ns + "TaskUID", uids[t.ID]), new XElement(Ns + "ResourceUID", resourceUid)));
                }
            // ScheduleFromStart is 1 for scheduling from the start and 0 otherwise, which matches
            // how Import reads it.
            var root = new XElement(Ns + "Project",
                new XElement(Ns + "ScheduleFromStart", project.ScheduleFrom == ScheduleFrom.ProjectStartDate ? 1 : 0),
                new XElement(Ns + "StartDate", project.StartDate.ToString("s", Inv)),
                new XElement(Ns + "FinishDate", project.FinishDate.ToString("s", Inv)),
                tasks, resources, assignments);
            // As in ProjectXml.Save, the stream stays open for the caller.
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
                new XDocument(root).Save(writer);
        }

        // Duration formats: 3 minutes, 5 hours, 7 days, 9 weeks, 11 months (the e- variants add 1).
        private static DurationUnits ToUnits(int format)
        {
            // For example, 4 (elapsed minutes) gives Minutes. Any unlisted code, including 7 and
            // 8, gives Days.
            switch (format)
            {
                case 3: case 4: return DurationUnits.Minutes;
                case 5: case 6: return DurationUnits.Hours;
                case 9: case 10: return DurationUnits.Weeks;
                case 11: case 12: return DurationUnits.Months;
                default: return DurationUnits.Days;
            }
        }

        /// <summary>
        /// Always writes the plain, non-elapsed code of each unit.
        /// </summary>
        private static int FromUnits(DurationUnits units)
        {
            switch (units)
            {
                case DurationUnits.Minutes: return 3;
                case DurationUnits.Hours: return 5;
                case DurationUnits.Weeks: return 9;
                case DurationUnits.Months: return 11;
                default: return 7;
            }
        }

        // Working hours: 8 a day, 40 a week, 160 a month.
        private static double ToDuration(double hours, DurationUnits units)
        {
            // These ratios count working hours. BaseTask, when it has no schedule, converts with
            // calendar days (7 per week, 30 per month) instead. For example, 16 hours in Weeks
            // gives 0.4.
            switch (units)
            {
                case DurationUnits.Minutes: return hours * 60;
                case DurationUnits.Hours: return hours;
                case DurationUnits.Weeks: return hours / 40;
                case DurationUnits.Months: return hours / 160;
                default: return hours / 8;
            }
        }

        /// <summary>
        /// This is the inverse of ToDuration; for example, 2 Days gives 16 hours.
        /// </summary>
        private static double ToHours(double duration, DurationUnits units)
        {
            switch (units)
            {
                case DurationUnits.Minutes: return duration / 60;
                case DurationUnits.Hours: return duration;
                case DurationUnits.Weeks: return duration * 40;
                case DurationUnits.Months: return duration * 160;
                default: return duration * 8;
            }
        }

        // Link types: 0 FF, 1 FS, 2 SF, 3 SS.
        private static PredecessorType ToLinkType(int type)
        {
            // The PredecessorType enum is ordered differently from these codes, so the mapping
            // must be explicit. Unknown codes become finish-to-start.
            switch (type)
            {
                case 0: return PredecessorType.FinishToFinish;
                case 2: return PredecessorType.StartToFinish;
                case 3: return PredecessorType.StartToStart;
                default: return PredecessorType.FinishToStart;
            }
        }

        /// <summary>
        /// Finish-to-start and any other value are written as 1.
        /// </summary>
        private static int FromLinkType(PredecessorType type)
        {
            switch (type)
            {
                case PredecessorType.FinishToFinish: return 0;
                case PredecessorType.StartToFinish: return 2;
                case PredecessorType.StartToStart: return 3;
                default: return 1;
            }
        }

        // Constraint types: 0 ASAP, 1 ALAP, 2 MSO, 3 MFO, 4 SNET, 5 SNLT, 6 FNET, 7 FNLT.
        private static ConstraintType ToConstraint(int type)
        {
            // ALAP (1) has no ConstraintType counterpart. Like ASAP (0) and unknown codes, it
            // becomes Default.
            switch (type)
            {
                case 2: return ConstraintType.MustStartOn;
                case 3: return ConstraintType.MustFinishOn;
                case 4: return ConstraintType.StartNoEarlierThan;
                case 5: return ConstraintType.StartNoLaterThan;
                case 6: return ConstraintType.FinishNoEarlierThan;
                case 7: return ConstraintType.FinishNoLaterThan;
                default: return ConstraintType.Default;
            }
        }

        /// <summary>
        /// Default is written as 0 (ASAP).
        /// </summary>
        private static int FromConstraint(ConstraintType type)
        {
            switch (type)
            {
                case ConstraintType.MustStartOn: return 2;
                case ConstraintType.MustFinishOn: return 3;
                case ConstraintType.StartNoEarlierThan: return 4;
                case ConstraintType.StartNoLaterThan: return 5;
                case ConstraintType.FinishNoEarlierThan: return 6;
                case ConstraintType.FinishNoLaterThan: return 7;
                default: return 0;
            }
        }
    }
}

namespace C1.WPF.GanttView
{
    using C1.GanttView;

    /// <summary>
    /// The storage of the gantt view's data: saves the view's project to an XML file and loads it.
    /// </summary>
    public class C1GanttViewStorage
    {
        /// <summary>
        /// The view whose Project and Schedule are saved and loaded.
        /// </summary>
        private readonly C1GanttView _view;

        /// <summary>
        /// Created by the view, which passes itself in.
        /// </summary>
        internal C1GanttViewStorage(C1GanttView view)
        {
            _view = view;
        }

        /// <summary>
        /// File.Create overwrites an existing file, and the file is closed once the save completes
        /// or throws.
        /// </summary>
        public void SaveXml(string fileName)
        {
            using (var stream = File.Create(fileName))
                ProjectXml.Save(_view.Project, _view.Schedule, stream);
        }

        /// <summary>
        /// Loads into the view's existing Project and Schedule objects rather than replacing them.
        /// </summary>
        public void LoadXml(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                ProjectXml.Load(_view.Project, _view.Schedule, stream);
        }
    }
}
