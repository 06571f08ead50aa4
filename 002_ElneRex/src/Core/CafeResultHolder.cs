/*
 * Stores one InternetCafeResult in a static field shared across the assembly; it is null until
 * assigned.
 */
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight.Ioc;
using NP.Sdk;

namespace Core;

internal sealed class CafeResultHolder
{
	internal static InternetCafeResult LastCafeResult;
}
