/*
 * Adds a game's work to a shared work list and clears that list. AddGameWork refuses, with an
 * alert, a game whose install path has a missing root or is a file. Otherwise it prunes ended
 * works for the same game and settles duplicates by isConfirmed. It then starts the work at the
 * front of the list, appends it behind a running job, or hands it to RunWork. ClearAll cancels and
 * removes each listed work except one whose id equals workName.
 */
using Core;
using GalaSoft.MvvmLight;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ElneRex.Helpers
{
    public partial class GameWorkManager : ObservableObject, IGameWorkManager
    {
        public async void AddGameWork(GameWork game, bool isConfirmed, bool forceRefresh)
        {
            var nameClosure = new GameNameClosure { TargetGame = game };
            IEnumerable<UpdaterStatus> statuses = GameWorkStatusesReader.Call(nameClosure.TargetGame);
            // The alert fires only when the game has a status the matcher accepts and its install
            // path's root fails MissingDriveChecker or the path passes PathIsFileChecker.
            if (statuses.Any(InstallStatusMatcher.Instance3.IsStatusMatch)
                && (MissingDriveChecker.Invoke(PathRootReader.Call(InstallPathReader.Call(InstalledGameReader.Call(nameClosure.TargetGame))))
                    || PathIsFileChecker.Call(InstallPathReader.Call(InstalledGameReader.Call(nameClosure.TargetGame)))))
            {
                // The alert text is bound late: a member named by an embedded string is read from
                // the localized text source, then converted to string, which throws
                // RuntimeBinderException if the value cannot convert.
                var messageSite = CallSite<Func<CallSite, object, object>>.Create(
                    Binder.GetMember(CSharpBinderFlags.None, EmbeddedStrings.ReadString(56268), typeof(GameWorkManager),
                        new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) }));
                var textSite = CallSite<Func<CallSite, object, string>>.Create(
                    Binder.Convert(CSharpBinderFlags.None, typeof(string), typeof(GameWorkManager)));
                string message = textSite.Target(textSite, messageSite.Target(messageSite, LocalizedTextSourceReader.Invoke()));

                // Returning here leaves the list and current work untouched.
                await OpenAlertWindowCaller.Invoke(message, "", "", "");
                return;
            }

            // This game's other works that have ended (started, no longer working, not paused) make
            // room for this one; the work itself, added again, still counts as queued.
            foreach (GameWork done in GameWorks.Where(w => w != game && nameClosure.MatchesGame(w) && w.Status != UpdaterStatus.Idle && !w.IsWorking && w.Updater?.SubStatus != UpdaterSubStatus.Paused).ToList())
                GameWorks.Remove(done);

            // An unconfirmed add is dropped with a log when any listed work matches the game by
            // name. A confirmed add instead removes the listed work with the same installed id, so
            // the new one replaces it.
            if (!isConfirmed)
            {
                if (((IEnumerable<GameWork>)GameWorkListReader.Invoke(this)).Any(nameClosure.MatchesGame))
                {
                    LoggerInfoCaller.Call(LoggerInstanceReader.Invoke(), EmbeddedStrings.ReadString(56329));
                    return;
                }
            }
            else
            {
                RemoveGameWorkCaller.Invoke(this, InstalledGameIdReader.Call(nameClosure.TargetGame));
            }

            LogWorkState(null);

            if (forceRefresh)
            {
                // Removing before inserting at index 0 keeps one copy, so First() is this work;
                // for example [A, G, B] becomes [G, A, B].
                if (CurrentGameWorkReader.Invoke(this) == null || !IsWorking)
                {
                    if (ListContainsCaller.Call(GameWorkListReader.Invoke(this), nameClosure.TargetGame))
                    {
                        bool removed = ListRemoveCaller.Call(GameWorkListReader.Invoke(this), nameClosure.TargetGame);
                    }
                    ListInsertCaller.Call(GameWorkListReader.Invoke(this), 0, nameClosure.TargetGame);
                    CurrentGameWorkWriter.Invoke(this, ((IEnumerable<GameWork>)GameWorkListReader.Invoke(this)).First());
                    // A cancelled start ends quietly here.
                    try
                    {
                        await StartGameWorkAsync(CurrentGameWorkReader.Invoke(this));
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
                else
                {
                    // A job still working gets this one appended only if it is absent,
                    // and then runs by the other path: it waits until the current job ends.
                    if (!ListContainsCaller.Call(GameWorkListReader.Invoke(this), nameClosure.TargetGame))
                    {
                        ListAddCaller.Call(GameWorkListReader.Invoke(this), nameClosure.TargetGame);
                    }
                }
            }
            else
            {
                // Without forceRefresh, RunWork decides when this work runs.
                await RunWork(nameClosure.TargetGame);
            }
        }

        public async void ClearAll(string workName)
        {
            bool hasUnfinished = false;
            // The list is copied because removals inside the loop change it.
            foreach (GameWork work in ((IEnumerable<GameWork>)GameWorkListReader.Invoke(this)).ToList())
            {
                // A null or empty workName keeps nothing; with workName "X", the work whose id is
                // "X" stays and marks hasUnfinished.
                if (!StringIsNullOrEmptyCaller.Invoke(workName) && WorkNameEqualsCaller.Invoke(InstalledGameIdReader.Call(work), workName))
                {
                    hasUnfinished = true;
                    continue;
                }

                LoggerInfoCaller.Call(LoggerInstanceReader.Invoke(), StringConcatCaller.Invoke(EmbeddedStrings.ReadString(56394), InstalledGameIdReader.Call(work)));
                // The cancel flag is whether the resource integer is nonzero.
                await CancelGameWorkCaller.Invoke(this, InstalledGameIdReader.Call(work), ResourceReader.ReadInt32(22900) != 0);
                RemoveGameWorkCaller.Invoke(this, InstalledGameIdReader.Call(work));
            }

            // Messaging is reinitialized only when every work was cleared.
            if (!hasUnfinished)
            {
                InitializeMessaging();
            }
        }
    }
}
