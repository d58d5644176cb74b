/*
 * Process-wide async lock with one slot. Each awaited Lock must be paired with exactly one Unlock,
 * or later callers wait indefinitely.
 */
using Microsoft.Extensions.DependencyInjection;
using AldeVia.Models;
using System;
using System.Threading.Tasks;

namespace AldeVia.Services
{
    internal static class DbLockService
    {
        static SemaphoreSlim dbLock = new SemaphoreSlim(1);

        public static async Task Lock()
        {
            await dbLock.WaitAsync();
        }

        public static void Unlock()
        {
            dbLock.Release();
        }
    }
}
