internal sealed class FirewallManager
{
    private static object instanceLock = new object();

    private static FirewallManager instance;

    public static FirewallManager GetInstance()
    {
        if (instance == null)
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new FirewallManager();
                }
            }
        }
        return instance;
    }

    private readonly string toolFileName = ResourceStrings.blv(739807495);

    public bool AddFirewallRules()
    {
        Logger.fid(ResourceStrings.blv(739807523));
        if (!UsbDeviceNative.ReadServiceFlag())
        {
            try
            {
                if (RunFirewallTool(ResourceStrings.blv(739807436), ResourceStrings.blv(739807458) + LocalizationResources.AppResources.CompanyName + ResourceStrings.blv(739807466) + LocalizationResources.AppResources.ProductName + ResourceStrings.blv(739807458), -1) != 0)
                {
                    Logger.fif(ResourceStrings.blv(739807376));
                    return false;
                }
            }
            catch
            {
                return false;
            }
            Logger.fid(ResourceStrings.blv(739807393));
        }
        else
        {
            Logger.fid(ResourceStrings.blv(739807260));
        }
        Logger.fid(ResourceStrings.blv(739807276));
        return true;
    }

    public bool RemoveFirewallRules()
    {
        Logger.fid(ResourceStrings.blv(739808246));
        if (UsbDeviceNative.ReadServiceFlag())
        {
            try
            {
                if (RunFirewallTool(ResourceStrings.blv(739808128), ResourceStrings.blv(739807458) + LocalizationResources.AppResources.CompanyName + ResourceStrings.blv(739807466) + LocalizationResources.AppResources.ProductName + ResourceStrings.blv(739807458), -1) != 0)
                {
                    Logger.fif(ResourceStrings.blv(739808180));
                    return false;
                }
            }
            catch
            {
                return false;
            }
            Logger.fid(ResourceStrings.blv(739808075));
        }
        else
        {
            Logger.fid(ResourceStrings.blv(739808054));
        }
        Logger.fid(ResourceStrings.blv(739807938));
        return true;
    }

    public bool AddRule(string ruleName, string program)
    {
        if (RunFirewallTool(ResourceStrings.blv(739807973), ResourceStrings.blv(739807458) + StripQuotes(ruleName) + ResourceStrings.blv(739807466) + StripQuotes(program) + ResourceStrings.blv(739807458)) == 0)
        {
            Logger.fid(ResourceStrings.blv(739807889) + ruleName + ResourceStrings.blv(739807901) + program);
            return true;
        }
        else
        {
            Logger.fif(ResourceStrings.blv(739807928) + ruleName + ResourceStrings.blv(739807830) + program);
            return false;
        }
    }

    public bool AddPortRule(string ruleName, string program, string protocol, string port)
    {
        if (RunFirewallTool(ResourceStrings.blv(739807837), ResourceStrings.blv(739807458) + StripQuotes(ruleName) + ResourceStrings.blv(739807466) + StripQuotes(program) + ResourceStrings.blv(739807466) + StripQuotes(protocol) + ResourceStrings.blv(739807466) + StripQuotes(port) + ResourceStrings.blv(739807458)) == 0)
        {
            Logger.fid(ResourceStrings.blv(739807889) + ruleName + ResourceStrings.blv(739807865));
            return true;
        }
        else
        {
            Logger.fif(ResourceStrings.blv(739807744) + ruleName);
            return false;
        }
    }

    public bool RemoveRule(string ruleName)
    {
        if (RunFirewallTool(ResourceStrings.blv(739807804), ResourceStrings.blv(739807458) + StripQuotes(ruleName) + ResourceStrings.blv(739807458)) == 0)
        {
            Logger.fid(ResourceStrings.blv(739808723) + ruleName);
            return true;
        }
        else
        {
            Logger.fif(ResourceStrings.blv(739808752) + ruleName);
            return false;
        }
    }

    private static string StripQuotes(string value)
    {
        return value == null ? null : value.Replace("\"", string.Empty);
    }

    private int RunFirewallTool(string command, string arguments)
    {
        return RunFirewallTool(command, arguments, 30000);
    }

    private int RunFirewallTool(string command, string arguments, int timeout)
    {
        if (!System.IO.File.Exists(System.IO.Path.Combine(Clock.duq(), toolFileName)))
        {
            string message = ResourceStrings.blv(739808751) + toolFileName + ResourceStrings.blv(739808646);
            Logger.fid(message);
            throw new System.IO.FileNotFoundException(message);
        }
        try
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = System.IO.Path.Combine(Clock.duq(), toolFileName);
            process.StartInfo.Verb = ResourceStrings.blv(739808678);
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.Arguments = command + ResourceStrings.blv(739808594) + arguments;
            process.Start();
            process.WaitForExit(timeout);
            Logger.fid(toolFileName + ResourceStrings.blv(739808602) + process.ExitCode.ToString());
            return process.ExitCode;
        }
        catch
        {
            string message = ResourceStrings.blv(739808751) + toolFileName + ResourceStrings.blv(739808628);
            Logger.fif(message);
            throw new System.Exception(message);
        }
    }
}
