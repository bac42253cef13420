/*
 * Keeps call session records in a password-protected LiteDB file. The password is a random 32-byte
 * key made on first use and stored separately through ProtectedFile. On opening, sessions still
 * marked open whose writing process has gone are closed. QueueSave chains writes on one task so
 * they run in order on the thread pool, then calls the changed handlers after each write.
 * FlushAsync waits for that chain and rethrows a stored write error. Dispose stops new writes and
 * closes the database only after queued writes finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using LiteDB;
using Resources;

namespace App
{
    internal sealed class SessionDatabase : IDisposable
    {
        private readonly LiteDatabase database;

        private readonly object syncRoot = new object();

        private bool disposed;

        /// <summary>
        /// Holds the latest failure from a queued write; it is only ever set, never cleared, so
        /// once set every later FlushAsync throws.
        /// </summary>
        private Exception writeError;

        /// <summary>
        /// Tail of the write chain; it starts as a completed task so the first queued write can run
        /// at once.
        /// </summary>
        private Task pendingWrite = Task.FromResult(0);

        /// <summary>
        /// Handlers called on the writing thread after each successful upsert; the field is swapped
        /// atomically by AddChanged and RemoveChanged rather than under syncRoot.
        /// </summary>
        private Action changed;

        /// <summary>
        /// Compare-and-swap loop: it combines the handler with the value last seen and retries if
        /// another thread replaced the field in between, so concurrent subscriptions are not lost.
        /// </summary>
        internal void AddChanged(Action handler)
        {
            Action current = changed;
            while (true)
            {
                Action expected = current;
                Action combined = (Action)Delegate.Combine(expected, handler);
                current = Interlocked.CompareExchange(ref changed, combined, expected);
                if ((object)current == expected)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same retry loop as AddChanged; Delegate.Remove drops the last matching occurrence, and
        /// removing a handler that was never added leaves the list unchanged.
        /// </summary>
        internal void RemoveChanged(Action handler)
        {
            Action current = changed;
            while (true)
            {
                Action expected = current;
                Action reduced = (Action)Delegate.Remove(expected, handler);
                current = Interlocked.CompareExchange(ref changed, reduced, expected);
                if ((object)current == expected)
                {
                    break;
                }
            }
        }

        internal SessionDatabase(string directory)
        {
            Directory.CreateDirectory(directory);
            // The database password lives in its own DPAPI-protected key file, so only the same
            // Windows user can recover it.
            string keyPath = Path.Combine(directory, StringTable.GetString412());
            Dictionary<string, object> keyValues;
            if (File.Exists(keyPath))
            {
                keyValues = ProtectedFile.LoadProtected(keyPath);
            }
            else
            {
                // First run only: a cryptographically random key is Base64-encoded, saved, and
                // read back from the key file on every later run.
                byte[] key = new byte[32];
                using (RandomNumberGenerator randomNumberGenerator = RandomNumberGenerator.Create())
                {
                    randomNumberGenerator.GetBytes(key);
                }
                keyValues = new Dictionary<string, object>
                {
                    {
                        StringTable.GetString150(),
                        Convert.ToBase64String(key)
                    }
                };
                ProtectedFile.SaveProtected(keyPath, keyValues);
            }
            // Shared connection mode lets other processes open the same database file.
            database = new LiteDatabase(new ConnectionString
            {
                Filename = Path.Combine(directory, StringTable.GetString413()),
                Password = SignedApiClient.GetString(keyValues, StringTable.GetString150()),
                Connection = ConnectionType.Shared
            });
            // Indexes the field Search orders by and the field MarkStaleSessions filters on.
            database.GetCollection(StringTable.GetString414()).EnsureIndex(StringTable.GetString396());
            database.GetCollection(StringTable.GetString414()).EnsureIndex(StringTable.GetString398());
            MarkStaleSessions();
        }

        private void MarkStaleSessions()
        {
            ILiteCollection<BsonDocument> collection = database.GetCollection(StringTable.GetString414());
            // Records whose end field is 0 are still open; each one is checked against the process
            // that wrote it.
            foreach (BsonDocument item in collection.Find(Query.EQ(StringTable.GetString398(), 0), 0, int.MaxValue).ToList())
            {
                SessionRecord record = SessionRecord.FromBsonDocument(item);
                bool alive = false;
                if (record.ProcessId > 0)
                {
                    try
                    {
                        using (Process process = Process.GetProcessById(record.ProcessId))
                        {
                            // A process id can be reused, so the session counts as alive only if
                            // that process's start time matches the recorded one; if no process
                            // has that id, ArgumentException leaves alive false.
                            alive = process.StartTime.ToUniversalTime().Ticks == record.ProcessStartTicks;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                    catch (Win32Exception)
                    {
                        // Access to the process was refused, so the session is left open rather
                        // than closed by mistake.
                        alive = true;
                    }
                }
                if (!alive)
                {
                    // The end is set to the later of start and creation time, not to now, so a
                    // closed session adds no time beyond what was recorded; for example, start 0
                    // and created 500 give end 500.
                    record.EndTicks = Math.Max(record.StartTicks, record.CreatedTicks);
                    record.CallState = StringTable.GetString415();
                    record.Note = StringTable.GetString416();
                    collection.Upsert(record.ToBsonDocument());
                }
            }
        }

        /// <summary>
        /// Cloning first means later changes by the caller do not alter what is written. After
        /// Dispose the record is dropped and a completed task returned.
        /// </summary>
        internal Task QueueSave(SessionRecord record)
        {
            SessionRecord snapshot = record.Clone();
            lock (syncRoot)
            {
                if (disposed)
                {
                    return Task.FromResult(0);
                }
                // ContinueWith runs even if the previous task faulted, and every exception is
                // caught and stored here, so the chain never faults and later writes still run.
                pendingWrite = pendingWrite.ContinueWith(delegate (Task previous)
                {
                    try
                    {
                        database.GetCollection(StringTable.GetString414()).Upsert(snapshot.ToBsonDocument());
                        Action action = changed;
                        if (action != null)
                        {
                            action();
                        }
                    }
                    catch (Exception ex)
                    {
                        lock (syncRoot)
                        {
                            writeError = ex;
                        }
                    }
                }, TaskScheduler.Default);
                // The returned task completes once this record's write has been tried, whether it
                // succeeded or not.
                return pendingWrite;
            }
        }

        /// <summary>
        /// The tail is read under the lock and awaited outside it, because await cannot appear
        /// inside a lock; writes queued after that read are not waited for.
        /// </summary>
        internal async Task FlushAsync()
        {
            Task pending;
            lock (syncRoot)
            {
                pending = pendingWrite;
            }
            await pending;
            lock (syncRoot)
            {
                if (writeError != null)
                {
                    throw new IOException(StringTable.GetString887(), writeError);
                }
            }
        }

        /// <summary>
        /// Returns at most 100 records, highest update time first, skipping offset records. The
        /// search text is lowercased to match the lowercased combined field each record stores, and
        /// matched as a substring.
        /// </summary>
        internal List<SessionRecord> Search(int offset, string text)
        {
            lock (syncRoot)
            {
                if (disposed)
                {
                    return new List<SessionRecord>();
                }
                ILiteQueryable<BsonDocument> query = database.GetCollection(StringTable.GetString414()).Query();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    query = query.Where(Query.Contains(StringTable.GetString410(), text.ToLowerInvariant()));
                }
                return query.OrderBy(StringTable.GetString396(), -1).Offset(offset).Limit(100).ToList()
                    .Select(SessionRecord.FromBsonDocument)
                    .ToList();
            }
        }

        /// <summary>
        /// Returns null when no document has that id.
        /// </summary>
        internal SessionRecord Find(string id)
        {
            lock (syncRoot)
            {
                BsonDocument document = database.GetCollection(StringTable.GetString414()).FindById(id);
                if (document != null)
                {
                    return SessionRecord.FromBsonDocument(document);
                }
                return null;
            }
        }

        /// <summary>
        /// Setting disposed under the lock stops further queuing. The database is closed in a
        /// continuation after the current tail, so the caller does not block, and a second call
        /// returns at once.
        /// </summary>
        public void Dispose()
        {
            Task pending;
            lock (syncRoot)
            {
                if (disposed)
                {
                    return;
                }
                disposed = true;
                pending = pendingWrite;
            }
            pending.ContinueWith(CloseDatabase, TaskScheduler.Default);
        }

        private void CloseDatabase(Task previous)
        {
            database.Dispose();
        }
    }
}
