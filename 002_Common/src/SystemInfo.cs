/*
 * Builds a device fingerprint from the first motherboard's serial number and the first BIOS
 * version (or "-" if no BIOS is listed), joined by "/", hashed with SHA-1 and written as lowercase
 * hex.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using Hardware.Info;

namespace Common;

public sealed class SystemInfo
{
    static string computeFingerprint()
    {
        var hardware = new HardwareInfo();
        hardware.RefreshMotherboardList();
        hardware.RefreshBIOSList();
        var sys = hardware.MotherboardList.First().SerialNumber + "/" + (hardware.BiosList.FirstOrDefault()?.Version ?? "-");
        return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(sys)));
    }

    public readonly string DeviceFingerprint = computeFingerprint();
}
