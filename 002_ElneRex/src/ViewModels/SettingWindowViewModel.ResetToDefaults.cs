namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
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
        /// async void, so the caller cannot await it and an exception thrown after the await is not
        /// seen by the caller; the defaults are applied only after the dialog closes.
        /// </summary>
        private async void ConfirmAndApplyDefaults()
        {
            // Each dynamic call site is created once, on first use, and kept in a static field so
            // later calls reuse its cached binding; the null checks are not locked, so two first
            // calls at once may each build a site and one replaces the other.
            if (CallSiteCache.ToStringSite == null)
            {
                CallSiteCache.ToStringSite = Core.CalmOrchard.Invoke(Core.SingletonHolder42.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)Core.ResourceReader.ReadInt32(17588), Core.SingletonHolder1314.Invoke(Core.StringType.GetTypeHandle()), Core.SingletonHolder1314.Invoke(Core.CurrentMethodProvider.GetTypeHandle())));
            }
            // The target delegate is read before the object site's value is produced, and the site
            // itself is passed back in with it, as the dynamic call site pattern requires.
            System.Func<System.Runtime.CompilerServices.CallSite, object, string> firstTarget = CallSiteCache.ToStringSite.Target;
            System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, string>> firstSite = CallSiteCache.ToStringSite;
            if (CallSiteCache.ToObjectSite == null)
            {
                int firstFlags = Core.ResourceReader.ReadInt32(17592);
                string firstMemberName = Core.EmbeddedStrings.ReadString(49848);
                System.Type firstContext = Core.SingletonHolder1314.Invoke(Core.CurrentMethodProvider.GetTypeHandle());
                Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[] firstArguments = Core.CSharpArgumentInfoArrayFactory.CreateArray(Core.ResourceReader.ReadInt32(17596));
                firstArguments[Core.ResourceReader.ReadInt32(17600)] = Core.StaticHolder063.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags)Core.ResourceReader.ReadInt32(17604), Core.Holder552.Text);
                CallSiteCache.ToObjectSite = Core.StaticHolder1182.Invoke(Core.SingletonHolder0912.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)firstFlags, firstMemberName, firstContext, firstArguments));
            }
            // The member is bound at run time against the object returned here, so a missing
            // member or a value that cannot convert to string throws a RuntimeBinderException at
            // this call or at the string conversion below.
            System.Object firstValue = Core.FrostyHarbor.Call(CallSiteCache.ToObjectSite.Target, CallSiteCache.ToObjectSite, Core.InstanceHolder058.Invoke());
            string firstText = Core.InstanceHolder0224.Call(firstTarget, firstSite, firstValue);
            // The second and third texts repeat the same two-site pattern with their own cached
            // sites, one per dialog text, so each binding is cached on its own.
            if (CallSiteCache.ToStringSiteAlt == null)
            {
                CallSiteCache.ToStringSiteAlt = Core.CalmOrchard.Invoke(Core.SingletonHolder42.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)Core.ResourceReader.ReadInt32(17608), Core.SingletonHolder1314.Invoke(Core.StringType.GetTypeHandle()), Core.SingletonHolder1314.Invoke(Core.CurrentMethodProvider.GetTypeHandle())));
            }
            System.Func<System.Runtime.CompilerServices.CallSite, object, string> secondTarget = CallSiteCache.ToStringSiteAlt.Target;
            System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, string>> secondSite = CallSiteCache.ToStringSiteAlt;
            if (CallSiteCache.ToObjectSiteAlt == null)
            {
                int secondFlags = Core.ResourceReader.ReadInt32(17612);
                string secondMemberName = Core.EmbeddedStrings.ReadString(42855);
                System.Type secondContext = Core.SingletonHolder1314.Invoke(Core.CurrentMethodProvider.GetTypeHandle());
                Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[] secondArguments = Core.CSharpArgumentInfoArrayFactory.CreateArray(Core.ResourceReader.ReadInt32(17616));
                secondArguments[Core.ResourceReader.ReadInt32(17620)] = Core.StaticHolder063.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags)Core.ResourceReader.ReadInt32(17624), Core.Holder552.Text);
                CallSiteCache.ToObjectSiteAlt = Core.StaticHolder1182.Invoke(Core.SingletonHolder0912.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)secondFlags, secondMemberName, secondContext, secondArguments));
            }
            System.Object secondValue = Core.FrostyHarbor.Call(CallSiteCache.ToObjectSiteAlt.Target, CallSiteCache.ToObjectSiteAlt, Core.InstanceHolder058.Invoke());
            string secondText = Core.InstanceHolder0224.Call(secondTarget, secondSite, secondValue);
            if (CallSiteCache.ToStringSiteThird == null)
            {
                CallSiteCache.ToStringSiteThird = Core.CalmOrchard.Invoke(Core.SingletonHolder42.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)Core.ResourceReader.ReadInt32(17628), Core.SingletonHolder1314.Invoke(Core.StringType.GetTypeHandle()), Core.SingletonHolder1314.Invoke(Core.CurrentMethodProvider.GetTypeHandle())));
            }
            System.Func<System.Runtime.CompilerServices.CallSite, object, string> thirdTarget = CallSiteCache.ToStringSiteThird.Target;
            System.Runtime.CompilerServices.CallSite<System.Func<System.Runtime.CompilerServices.CallSite, object, string>> thirdSite = CallSiteCache.ToStringSiteThird;
            if (CallSiteCache.ToObjectSiteThird == null)
            {
                int thirdFlags = Core.ResourceReader.ReadInt32(17632);
                string thirdMemberName = Core.EmbeddedStrings.ReadString(42872);
                System.Type thirdContext = Core.SingletonHolder1314.Invoke(Core.CurrentMethodProvider.GetTypeHandle());
                Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[] thirdArguments = Core.CSharpArgumentInfoArrayFactory.CreateArray(Core.ResourceReader.ReadInt32(17636));
                thirdArguments[Core.ResourceReader.ReadInt32(17640)] = Core.StaticHolder063.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags)Core.ResourceReader.ReadInt32(17644), Core.Holder552.Text);
                CallSiteCache.ToObjectSiteThird = Core.StaticHolder1182.Invoke(Core.SingletonHolder0912.Invoke((Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags)thirdFlags, thirdMemberName, thirdContext, thirdArguments));
            }
            System.Object thirdValue = Core.FrostyHarbor.Call(CallSiteCache.ToObjectSiteThird.Target, CallSiteCache.ToObjectSiteThird, Core.InstanceHolder058.Invoke());
            string thirdText = Core.InstanceHolder0224.Call(thirdTarget, thirdSite, thirdValue);
            // The three texts and three flags read from the resource table are passed in this
            // order to the dialog; changing the order changes which text appears where.
            Fenberia.Controls.ConfirmWindowResult result = await Core.Grader.Invoke(firstText, secondText, thirdText, Core.ResourceReader.ReadInt32(17648) != 0, Core.ResourceReader.ReadInt32(17652) != 0, Core.ResourceReader.ReadInt32(17656) != 0);
            if (result != default(Fenberia.Controls.ConfirmWindowResult))
            {
                // Only this one result value, read from the resource table, shows the restart
                // message; any other non-default result does nothing further.
                if ((int)result == Core.ResourceReader.ReadInt32(17668))
                {
                    Core.InstanceHolder129.Call(Core.DuskyFerry.Invoke(), Core.EmbeddedStrings.ReadString(49794));
                }
            }
            else
            {
                Core.InstanceHolder16.Invoke(this, Core.ResourceReader.ReadInt32(17672) != 0);
                // Enumerable.First throws InvalidOperationException if the option list is empty,
                // so each list used below must hold at least one item before a reset; the first
                // item is taken as that option's default.
                Core.SingletonHolder052.Invoke(this, System.Linq.Enumerable.First<Fenberia.Data.Models.CommonData>(Core.InstanceHolder13610.Invoke(this)));
                Core.InstanceHolder0453.Invoke(this, Core.ResourceReader.ReadInt32(17676) != 0);
                Core.InstanceHolder0945.Invoke(this, System.Linq.Enumerable.First<Fenberia.Data.Models.CommonData>(Core.InstanceHolder0404.Invoke(this)));
                // The webcam widget position goes back to the application's default rectangle.
                Core.SingletonHolder086.Invoke(this, ElneRex.Settings.AppSettings.DefaultWebcamWidgetRect);
                Core.InstanceHolder1013.Invoke(this, Core.ResourceReader.ReadInt32(17680) != 0);
                Core.Fetcher.Invoke(this, System.Linq.Enumerable.First<Fenberia.Data.Models.CommonData>(Core.SingletonHolder024.Invoke(this)));
                Core.InstanceHolder0483.Invoke(this, Core.ResourceReader.ReadInt32(17684));
                // This default is looked up from another list using a number from the resource
                // table, not taken from a fixed position.
                Core.InstanceHolder1189.Invoke(this, Core.InstanceHolder0684.Call(Core.DefaultHolder016.Invoke(this), Core.ResourceReader.ReadInt32(17688)));
                Core.SingletonHolder107.Invoke(this, Core.ResourceReader.ReadInt32(17692) != 0);
                Core.Holder71.Invoke(this, Core.EmbeddedStrings.ReadString(17981));
                Core.Holder1312.Invoke(this, Core.EmbeddedStrings.ReadString(18031));
                Core.SingletonHolder0442.Invoke(this, Core.ResourceReader.ReadInt32(17696) != 0);
                // The live-chat widget position is reset last, to its own default rectangle.
                Core.Merger.Invoke(this, ElneRex.Settings.AppSettings.DefaultLiveChatWidgetRect);
            }
        }
    }
}
