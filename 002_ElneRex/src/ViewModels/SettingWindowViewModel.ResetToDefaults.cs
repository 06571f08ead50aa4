/*
 * Resets the settings view model to its default values after asking the user through a confirm
 * window. Three captions are fetched at run time. Each is a member, named by an embedded string,
 * read from the object returned by Core.LocalizedTextSourceReader and then converted to string
 * through a second dynamic site. The six call sites live in a nested static cache, so each binder
 * is built on the first run and reused after that. Once the window closes, a result equal to the
 * enum's default value writes a default into each setting field; any other result can at most
 * produce a log entry.
 */
namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Holds one conversion site and one member-read site per caption. A null field means that
        /// pair has not been built yet, and each caption step checks for that before use.
        /// </summary>
        private static class CallSiteCache
        {
            public static System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, string>> ToStringSite;
            public static System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, object>> ToObjectSite;
            public static System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, string>> ToStringSiteAlt;
            public static System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, object>> ToObjectSiteAlt;
            public static System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, string>> ToStringSiteThird;
            public static System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, object>> ToObjectSiteThird;
        }

        /// <summary>
        /// Being async void, the method returns to its caller at the first await and cannot itself
        /// be awaited. The field writes happen only after the confirm window completes.
        /// </summary>
        private async void ConfirmAndApplyDefaults()
        {
            // This site is built before the member-read site below but used only after it, to
            // convert the fetched member value to string. The binder's context type is the
            // settings window type, taken from its handle.
            if (CallSiteCache.ToStringSite == null)
            {
                CallSiteCache.ToStringSite = Core.StringResultSiteFactory.Invoke(Core.ConvertBinderFactory.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)Core.ResourceReader.ReadInt32(17588), Core.GetTypeFromHandleCaller.Invoke(Core.StringType.GetTypeHandle()), Core.GetTypeFromHandleCaller.Invoke(Core.SettingWindowTypeHandleReader.GetTypeHandle())));
            }
            // Target and site are captured into locals so the later call passes the matching pair,
            // as a CallSite delegate expects its own site as the first argument.
            System.Func<System.Runtime.CompilerServices.CallSite, object, string> firstTarget = CallSiteCache.ToStringSite.Target;
            System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, string>> firstSite = CallSiteCache.ToStringSite;
            if (CallSiteCache.ToObjectSite == null)
            {
                int firstFlags = Core.ResourceReader.ReadInt32(17592);
                string firstMemberName = Core.EmbeddedStrings.ReadString(49848);
                System.Type firstContext = Core.GetTypeFromHandleCaller.Invoke(Core.SettingWindowTypeHandleReader.GetTypeHandle());
                // The argument info array describes the receiver of the dynamic member read. Its
                // size and the slot filled next come from stored integers rather than literals.
                Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[] firstArguments = Core.CSharpArgumentInfoArrayFactory.CreateArray(Core.ResourceReader.ReadInt32(17596));
                firstArguments[Core.ResourceReader.ReadInt32(17600)] = Core.CSharpArgumentInfoFactory.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags)Core.ResourceReader.ReadInt32(17604), Core.NullTextHolder.Text);
                CallSiteCache.ToObjectSite = Core.ObjectResultSiteFactory.Invoke(Core.GetMemberBinderFactory.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)firstFlags, firstMemberName, firstContext, firstArguments));
            }
            // The text source object is fetched again for each caption rather than once, so each
            // read sees whatever that reader returns at that moment.
            System.Object firstValue = Core.ObjectResultSiteCaller.Call(CallSiteCache.ToObjectSite.Target, CallSiteCache.ToObjectSite, Core.LocalizedTextSourceReader.Invoke());
            string firstText = Core.StringResultSiteCaller.Call(firstTarget, firstSite, firstValue);
            // The second caption repeats the same build-once, read and convert steps with its own
            // pair of sites and a different member name, so the three captions never share a
            // binder.
            if (CallSiteCache.ToStringSiteAlt == null)
            {
                CallSiteCache.ToStringSiteAlt = Core.StringResultSiteFactory.Invoke(Core.ConvertBinderFactory.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)Core.ResourceReader.ReadInt32(17608), Core.GetTypeFromHandleCaller.Invoke(Core.StringType.GetTypeHandle()), Core.GetTypeFromHandleCaller.Invoke(Core.SettingWindowTypeHandleReader.GetTypeHandle())));
            }
            System.Func<System.Runtime.CompilerServices.CallSite, object, string> secondTarget = CallSiteCache.ToStringSiteAlt.Target;
            System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, string>> secondSite = CallSiteCache.ToStringSiteAlt;
            if (CallSiteCache.ToObjectSiteAlt == null)
            {
                int secondFlags = Core.ResourceReader.ReadInt32(17612);
                string secondMemberName = Core.EmbeddedStrings.ReadString(42855);
                System.Type secondContext = Core.GetTypeFromHandleCaller.Invoke(Core.SettingWindowTypeHandleReader.GetTypeHandle());
                Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[] secondArguments = Core.CSharpArgumentInfoArrayFactory.CreateArray(Core.ResourceReader.ReadInt32(17616));
                secondArguments[Core.ResourceReader.ReadInt32(17620)] = Core.CSharpArgumentInfoFactory.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags)Core.ResourceReader.ReadInt32(17624), Core.NullTextHolder.Text);
                CallSiteCache.ToObjectSiteAlt = Core.ObjectResultSiteFactory.Invoke(Core.GetMemberBinderFactory.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)secondFlags, secondMemberName, secondContext, secondArguments));
            }
            System.Object secondValue = Core.ObjectResultSiteCaller.Call(CallSiteCache.ToObjectSiteAlt.Target, CallSiteCache.ToObjectSiteAlt, Core.LocalizedTextSourceReader.Invoke());
            string secondText = Core.StringResultSiteCaller.Call(secondTarget, secondSite, secondValue);
            // Third caption, same steps; its text becomes the third argument to the confirm
            // window.
            if (CallSiteCache.ToStringSiteThird == null)
            {
                CallSiteCache.ToStringSiteThird = Core.StringResultSiteFactory.Invoke(Core.ConvertBinderFactory.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)Core.ResourceReader.ReadInt32(17628), Core.GetTypeFromHandleCaller.Invoke(Core.StringType.GetTypeHandle()), Core.GetTypeFromHandleCaller.Invoke(Core.SettingWindowTypeHandleReader.GetTypeHandle())));
            }
            System.Func<System.Runtime.CompilerServices.CallSite, object, string> thirdTarget = CallSiteCache.ToStringSiteThird.Target;
            System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, string>> thirdSite = CallSiteCache.ToStringSiteThird;
            if (CallSiteCache.ToObjectSiteThird == null)
            {
                int thirdFlags = Core.ResourceReader.ReadInt32(17632);
                string thirdMemberName = Core.EmbeddedStrings.ReadString(42872);
                System.Type thirdContext = Core.GetTypeFromHandleCaller.Invoke(Core.SettingWindowTypeHandleReader.GetTypeHandle());
                Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[] thirdArguments = Core.CSharpArgumentInfoArrayFactory.CreateArray(Core.ResourceReader.ReadInt32(17636));
                thirdArguments[Core.ResourceReader.ReadInt32(17640)] = Core.CSharpArgumentInfoFactory.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags)Core.ResourceReader.ReadInt32(17644), Core.NullTextHolder.Text);
                CallSiteCache.ToObjectSiteThird = Core.ObjectResultSiteFactory.Invoke(Core.GetMemberBinderFactory.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)thirdFlags, thirdMemberName, thirdContext, thirdArguments));
            }
            System.Object thirdValue = Core.ObjectResultSiteCaller.Call(CallSiteCache.ToObjectSiteThird.Target, CallSiteCache.ToObjectSiteThird, Core.LocalizedTextSourceReader.Invoke());
            string thirdText = Core.StringResultSiteCaller.Call(thirdTarget, thirdSite, thirdValue);
            // Passes the three captions in order, plus three flags built from stored integers,
            // each true when the stored value is non-zero. The await suspends until the window
            // reports a result.
            Fenberia.Controls.ConfirmWindowResult result = await Core.OpenConfirmWindowCaller.Invoke(firstText, secondText, thirdText, Core.ResourceReader.ReadInt32(17648) != 0, Core.ResourceReader.ReadInt32(17652) != 0, Core.ResourceReader.ReadInt32(17656) != 0);
            // The reset branch runs only when the result equals the enum's default value; every
            // other result goes to the logging check instead.
            if (result != default(Fenberia.Controls.ConfirmWindowResult))
            {
                // Among non-default results, only one value, compared as an int against a stored
                // number, writes an info log. Any other value ends the method with nothing
                // changed.
                if ((int)result == Core.ResourceReader.ReadInt32(17668))
                {
                    Core.LoggerInfoCaller.Call(Core.LoggerInstanceReader.Invoke(), Core.EmbeddedStrings.ReadString(49794));
                }
            }
            else
            {
                // Writes go through field writers on this instance. For example, a stored value of
                // 0 sets the flag to false, and anything else sets it to true.
                Core.IsAutoUpdateFieldWriter.Invoke(this, Core.ResourceReader.ReadInt32(17672) != 0);
                // Enumerable.First takes the first entry of the exit option list. It throws
                // InvalidOperationException if that list is empty, and the fields written before
                // that point stay changed.
                Core.SelectedExitFieldWriter.Invoke(this, System.Linq.Enumerable.First<Fenberia.Data.Models.CommonData>(Core.ExitOptionsFieldReader.Invoke(this)));
                Core.IsRunAutoLauncherFieldWriter.Invoke(this, Core.ResourceReader.ReadInt32(17676) != 0);
                Core.SelectedStartGameFieldWriter.Invoke(this, System.Linq.Enumerable.First<Fenberia.Data.Models.CommonData>(Core.StartGameOptionsFieldReader.Invoke(this)));
                // Rectangle defaults come from static members of AppSettings rather than from
                // stored integers.
                Core.WebcamWidgetRectFieldWriter.Invoke(this, ElneRex.Settings.AppSettings.DefaultWebcamWidgetRect);
                Core.UseWebcamFieldWriter.Invoke(this, Core.ResourceReader.ReadInt32(17680) != 0);
                Core.SelectedEndGameFieldWriter.Invoke(this, System.Linq.Enumerable.First<Fenberia.Data.Models.CommonData>(Core.EndGameOptionsFieldReader.Invoke(this)));
                // The similarity value is written as the raw stored integer, with no conversion to
                // bool as the flags get.
                Core.ChromaKeySimilarityFieldWriter.Invoke(this, Core.ResourceReader.ReadInt32(17684));
                // Quality takes the option at a stored index rather than the first entry, unlike
                // the other option lists.
                Core.SelectedQualityFieldWriter.Invoke(this, Core.CommonDataAtIndexReader.Call(Core.QualityOptionsFieldReader.Invoke(this), Core.ResourceReader.ReadInt32(17688)));
                Core.UseChromaKeyFieldWriter.Invoke(this, Core.ResourceReader.ReadInt32(17692) != 0);
                // Both hotkey defaults are embedded strings, each read at its own offset.
                Core.BroadcastingStartHotkeyFieldWriter.Invoke(this, Core.EmbeddedStrings.ReadString(17981));
                Core.BroadcastingCloseHotkeyFieldWriter.Invoke(this, Core.EmbeddedStrings.ReadString(18031));
                Core.IsUseOverlayHotkeyFieldWriter.Invoke(this, Core.ResourceReader.ReadInt32(17696) != 0);
                // This is the last write. No save step follows in this method, so the new values
                // stay in the view model fields.
                Core.LiveChatWidgetRectFieldWriter.Invoke(this, ElneRex.Settings.AppSettings.DefaultLiveChatWidgetRect);
            }
        }
    }
}
