/*
 * Describes one call session and converts it to and from a LiteDB BsonDocument, with field names
 * drawn from StringTable. A new record gets a fresh GUID id, the current process's id and start
 * time, and the current UTC time for both creation and update. Clone gives SessionDatabase a
 * snapshot with its own header dictionary. ToBsonDocument also writes a lowercased combined field
 * that SessionDatabase.Search matches text against.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LiteDB;
using Resources;

namespace App
{
    internal sealed class SessionRecord
    {
        /// <summary>
        /// 0 means the session never started; DurationSeconds then reports 0.
        /// </summary>
        internal long StartTicks;
        /// <summary>
        /// 0 means the session is still open: MarkStaleSessions looks for exactly this value, and
        /// DurationSeconds measures up to the current time.
        /// </summary>
        internal long EndTicks;
        internal int StatusCode;
        internal long SamplesSent;
        internal long FramesReceived;

        /// <summary>
        /// Ticks are 100 ns units, so dividing by 1e7 gives seconds, and a negative span is clamped
        /// to 0; for example, start 10,000,000 and end 35,000,000 give 2.5 seconds.
        /// </summary>
        internal double DurationSeconds()
        {
            if (StartTicks != 0L)
            {
                return Math.Max(0d, ((EndTicks == 0L ? DateTime.UtcNow.Ticks : EndTicks) - StartTicks) / 1e+07);
            }
            return 0d;
        }

        /// <summary>
        /// MemberwiseClone copies every field, and strings are immutable so they can be shared; the
        /// header dictionary is copied so later edits to the original cannot reach a queued
        /// snapshot.
        /// </summary>
        internal SessionRecord Clone()
        {
            SessionRecord copy = (SessionRecord)MemberwiseClone();
            copy.Headers = new Dictionary<string, string>(Headers);
            return copy;
        }

        /// <summary>
        /// Each header becomes a small key/value document in an array. A null header value is
        /// replaced with a StringTable string so that FromBsonDocument can read it back as a
        /// string.
        /// </summary>
        internal BsonDocument ToBsonDocument()
        {
            BsonArray headers = new BsonArray();
            foreach (KeyValuePair<string, string> header in Headers)
            {
                headers.Add(new BsonDocument
                {
                    {
                        StringTable.GetString150(),
                        header.Key
                    },
                    {
                        StringTable.GetString292(),
                        header.Value ?? StringTable.GetString12()
                    }
                });
            }
            // The last entry joins caller, callee, call id and target with a separator and
            // lowercases the result; it is rebuilt on every save, so search follows the current
            // values.
            return new BsonDocument
            {
                {
                    StringTable.GetString392(),
                    Id
                },
                {
                    StringTable.GetString393(),
                    ProcessId
                },
                {
                    StringTable.GetString394(),
                    ProcessStartTicks
                },
                {
                    StringTable.GetString395(),
                    CreatedTicks
                },
                {
                    StringTable.GetString396(),
                    UpdatedTicks
                },
                {
                    StringTable.GetString397(),
                    StartTicks
                },
                {
                    StringTable.GetString398(),
                    EndTicks
                },
                {
                    StringTable.GetString399(),
                    Status
                },
                {
                    StringTable.GetString305(),
                    Caller
                },
                {
                    StringTable.GetString400(),
                    Callee
                },
                {
                    StringTable.GetString288(),
                    CallState
                },
                {
                    StringTable.GetString401(),
                    Note
                },
                {
                    StringTable.GetString402(),
                    AuthName
                },
                {
                    StringTable.GetString373(),
                    ServerAddress
                },
                {
                    StringTable.GetString378(),
                    Transport
                },
                {
                    StringTable.GetString403(),
                    Codecs
                },
                {
                    StringTable.GetString310(),
                    Target
                },
                {
                    StringTable.GetString404(),
                    Summary
                },
                {
                    StringTable.GetString405(),
                    Detail
                },
                {
                    StringTable.GetString406(),
                    CallId
                },
                {
                    StringTable.GetString304(),
                    headers
                },
                {
                    StringTable.GetString407(),
                    StatusCode
                },
                {
                    StringTable.GetString408(),
                    SamplesSent
                },
                {
                    StringTable.GetString409(),
                    FramesReceived
                },
                {
                    StringTable.GetString410(),
                    (Caller + StringTable.GetString349() + Callee + StringTable.GetString349() + CallId + StringTable.GetString349() + Target).ToLowerInvariant()
                }
            };
        }

        /// <summary>
        /// Values are read back by the same keys ToBsonDocument writes; only process id, process
        /// start time and creation time are checked for null, and the rest are read directly with
        /// As accessors.
        /// </summary>
        internal static SessionRecord FromBsonDocument(BsonDocument document)
        {
            SessionRecord record = new SessionRecord();
            record.Id = document[StringTable.GetString392()].AsString;
            // A null process id reads as 0, which MarkStaleSessions treats as no live process, so
            // such a session is closed the next time the database opens.
            record.ProcessId = (document[StringTable.GetString393()].IsNull ? 0 : document[StringTable.GetString393()].AsInt32);
            record.ProcessStartTicks = (document[StringTable.GetString394()].IsNull ? 0L : document[StringTable.GetString394()].AsInt64);
            // A record with no creation time takes its update time instead.
            record.CreatedTicks = (document[StringTable.GetString395()].IsNull ? document[StringTable.GetString396()].AsInt64 : document[StringTable.GetString395()].AsInt64);
            record.UpdatedTicks = document[StringTable.GetString396()].AsInt64;
            record.StartTicks = document[StringTable.GetString397()].AsInt64;
            record.EndTicks = document[StringTable.GetString398()].AsInt64;
            record.Status = document[StringTable.GetString399()].AsString;
            record.Caller = document[StringTable.GetString305()].AsString;
            record.Callee = document[StringTable.GetString400()].AsString;
            record.CallState = document[StringTable.GetString288()].AsString;
            record.Note = document[StringTable.GetString401()].AsString;
            record.AuthName = document[StringTable.GetString402()].AsString;
            record.ServerAddress = document[StringTable.GetString373()].AsString;
            record.Transport = document[StringTable.GetString378()].AsString;
            record.Codecs = document[StringTable.GetString403()].AsString;
            record.Target = document[StringTable.GetString310()].AsString;
            record.Summary = document[StringTable.GetString404()].AsString;
            record.Detail = document[StringTable.GetString405()].AsString;
            record.CallId = document[StringTable.GetString406()].AsString;
            record.StatusCode = document[StringTable.GetString407()].AsInt32;
            record.SamplesSent = document[StringTable.GetString408()].AsInt64;
            record.FramesReceived = document[StringTable.GetString409()].AsInt64;
            foreach (BsonValue item in document[StringTable.GetString304()].AsArray)
            {
                BsonDocument header = item.AsDocument;
                // If a key appears twice, the indexer keeps the later value.
                record.Headers[header[StringTable.GetString150()].AsString] = header[StringTable.GetString292()].AsString;
            }
            return record;
        }

        /// <summary>
        /// Each new object gets a fresh GUID string, formatted with a specifier from StringTable.
        /// </summary>
        internal string Id = Guid.NewGuid().ToString(StringTable.GetString149());

        internal string Status = StringTable.GetString411();

        internal string Caller = StringTable.GetString12();

        internal string Callee = StringTable.GetString12();

        internal string CallState = StringTable.GetString361();

        internal string Note = StringTable.GetString12();

        internal string AuthName = StringTable.GetString12();

        internal string ServerAddress = StringTable.GetString12();

        internal string Transport = StringTable.GetString12();

        internal string Codecs = StringTable.GetString12();

        internal string Target = StringTable.GetString12();

        internal string Summary = StringTable.GetString12();

        internal string Detail = StringTable.GetString12();

        internal string CallId = StringTable.GetString189();

        /// <summary>
        /// MarkStaleSessions compares both this id and the start time below with the live process
        /// to decide whether the writer still runs.
        /// </summary>
        internal int ProcessId = Process.GetCurrentProcess().Id;

        internal long ProcessStartTicks = Process.GetCurrentProcess().StartTime.ToUniversalTime().Ticks;

        /// <summary>
        /// Creation and update times start equal, in UTC ticks.
        /// </summary>
        internal long CreatedTicks = DateTime.UtcNow.Ticks;

        internal long UpdatedTicks = DateTime.UtcNow.Ticks;

        internal Dictionary<string, string> Headers = new Dictionary<string, string>();
    }
}
