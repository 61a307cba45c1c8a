namespace nsoftware.async.IPWorksEDI {
  using System;
  using System.IO;
  using System.Threading;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Threading.Tasks;
  using System.Security.Permissions;
  using nsoftware.IPWorksEDI;
  using CoreException = alviVia.Jqo;

  public partial class Imap : Component, IDisposable {
    /// <summary>
    /// Static, so one instance is shared by every Imap object in the process.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    /// <summary>
    ///   Adds the specified flags to the selected message.
    /// </summary>
    /// <remarks>
    ///   This affects the Unseen, Answered, Flagged, Deleted, Draft, and Recent properties on the selected message.
    /// </remarks>
    public Task AddMessageFlags(string flags) { return AddMessageFlags(flags, CancellationToken.None); }

    /// <summary>
    /// Async core of AddMessageFlags. Every operation in this class follows the same shape: license
    /// check, a guard for this method only, the caller's token handed to obj for the length of the
    /// call, and core errors rewrapped. flags is passed through as is, so null or empty reaches
    /// obj.
    /// </summary>
    public async Task AddMessageFlags(string flags, CancellationToken cancellationToken) {
      // RTKCheck runs before the guard is awaited, so a failing check never holds the guard and
      // needs no release.
      RTKCheck();
      try {
        // Each method has its own guard, so two AddMessageFlags calls run one after another, but
        // this call never waits on calls to other methods. If the token is cancelled while
        // waiting, WaitAsync throws before the inner try is entered, so the finally never releases
        // a guard that was not taken.
        await AddMessageFlagsGuard.WaitAsync(cancellationToken);
        try {
          // Set inside the try so the finally always clears it, even when obj throws. obj holds a
          // single token for all methods, so overlapping calls to different methods replace each
          // other's token, and whichever finishes first resets it to None for the rest.
          obj.n(cancellationToken);
          // After disposal the call completes without reaching obj and without an error.
          if (!disposed) {
            await obj.eu(flags);
          }
        } finally { 
          // Cleared before the release, so the next waiter does not start with the token from this
          // call.
          obj.n(CancellationToken.None);
          // Once disposed, the finally leaves the guard alone instead of releasing it.
          if (!disposed) AddMessageFlagsGuard.Release();
        }
      } catch (CoreException e) {
        // Runs before wrapping, so the core error is inspected first. If this returns normally,
        // the error is thrown as IPWorksEDIImapException with the core error inside.
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Begins appending outgoing e-mail to the currently selected mailbox.
    /// </summary>
    /// <remarks>
    ///   <para> This method is called before any data is sent. Immediately after calling this method, call <see cref="SetMessageStream">SetMessageStream</see> to set the outgoing stream of data. </para>
    /// </remarks>
    public Task AppendToMailbox() { return AppendToMailbox(CancellationToken.None); }

    /// <summary>
    /// AppendToMailbox and SetMessageStream use separate guards, so nothing here enforces their
    /// order. The caller must await AppendToMailbox before SetMessageStream.
    /// </summary>
    public async Task AppendToMailbox(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await AppendToMailboxGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.ev();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) AppendToMailboxGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Checks for new mail.
    /// </summary>
    /// <remarks>
    ///   This method updates the UnseenCount property with the number of messages recently added to the mailbox.
    /// </remarks>
    public Task CheckMailbox() { return CheckMailbox(CancellationToken.None); }

    public async Task CheckMailbox(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await CheckMailboxGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.ew();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) CheckMailboxGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Closes the currently selected mailbox.
    /// </summary>
    /// <remarks>
    ///   This method returns a connection back to its logged in state and deletes the messages in the mailbox marked as deleted.
    /// </remarks>
    public Task CloseMailbox() { return CloseMailbox(CancellationToken.None); }

    public async Task CloseMailbox(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await CloseMailboxGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.ey();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) CloseMailboxGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    /// The short overloads in this class pass CancellationToken.None, so those calls end only by
    /// completing or failing.
    /// </summary>
    public Task<string> Config(string configurationString) { return Config(configurationString, CancellationToken.None); }

    /// <summary>
    /// Async core of Config. Only the four names above bypass the guard. Every other string,
    /// including the FIPS setting, is serialized with other Config calls.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      // These four names are matched exactly and case-sensitively. They are answered here without
      // the license check, the guard or obj, so they still work after disposal. Any other value,
      // including null, goes on to obj.Config.
      if (configurationString == "NodeID") { return alviVia.wB.a(); }
      else if (configurationString == "BuildInfo") { return "22.0.8797"; }
      else if (configurationString == "MajorVersion") { return "22"; }
      else if (configurationString == "LicenseInfo") { return alviVia.M.W(31, typeof(Imap), rtk, ""); }
      // Leading whitespace and letter case are ignored, and the string must contain '='. For
      // example, "  usefipscompliantapi=true" qualifies and "UseFIPSCompliantAPI" alone does not.
      // This runs before RTKCheck. A null value skips this test and still reaches obj.Config.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) alviVia.M.N(rtk);
      RTKCheck();
      try {
        await ConfigGuard.WaitAsync(cancellationToken);
        try {
          ((alviVia.JY)obj).n(cancellationToken);
          // Unlike the void methods there is no disposed check, so a disposed component still
          // forwards the call to obj.
          string returnValue = await obj.eD(configurationString);
          return returnValue;
        } finally { 
          ((alviVia.JY)obj).n(CancellationToken.None);
          if (!disposed) ConfigGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   This method retrieves a profile for the first message part matching the partId provided.
    /// </summary>
    /// <remarks>
    ///   <para> This method retrieves the headers for the message part that matches the partId. Use <see cref="FetchMessageParts">FetchMessageParts</see> to populate a list of parts within a message. </para>
    /// </remarks>
    public Task FetchMessagePartHeaders(string partId) { return FetchMessagePartHeaders(partId, CancellationToken.None); }

    public async Task FetchMessagePartHeaders(string partId, CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await FetchMessagePartHeadersGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.FetchMessagePartHeaders(partId);
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) FetchMessagePartHeadersGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   This method retrieves the text of the selected message into the MessageText or MessageTextB properties.
    /// </summary>
    public Task FetchMessageText() { return FetchMessageText(CancellationToken.None); }

    public async Task FetchMessageText(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await FetchMessageTextGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.FetchMessageText();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) FetchMessageTextGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Gets the ACLs for the current mailbox.
    /// </summary>
    /// <remarks>
    ///   <para> This method returns the ACLs (Access Control List) for the current mailbox. If the server does not support ACLs then an error will occur when the command is sent to the server. If the mailbox has no ACLs (or just owner ACLs) only the owner's ACL will be returned.</para>
    /// </remarks>
    public Task GetMailboxACL() { return GetMailboxACL(CancellationToken.None); }

    public async Task GetMailboxACL(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await GetMailboxACLGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.GetMailboxACL();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) GetMailboxACLGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Interrupts an ongoing operation.
    /// </summary>
    public Task Interrupt() { return Interrupt(CancellationToken.None); }

    /// <summary>
    /// Interrupt has its own guard, so an operation holding another method's guard does not block
    /// it. Setting its token replaces the token of any operation still running on obj.
    /// </summary>
    public async Task Interrupt(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await InterruptGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.bv();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) InterruptGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Lists the available mailboxes on the IMAP server.
    /// </summary>
    /// <remarks>
    ///   <para> This method builds a reference list (or directory list) of the available mailboxes on the IMAP server. The Pattern property is used to match the mailbox names. To examine the details of each mailbox, use the MailboxName, MailboxSelectable, MailboxSeparator, MailboxFlags, and MultipleMailboxData base class properties. </para>
    /// </remarks>
    public Task ListMailboxes() { return ListMailboxes(CancellationToken.None); }

    public async Task ListMailboxes(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await ListMailboxesGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.ListMailboxes();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) ListMailboxesGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Lists the available subscribed mailboxes on the IMAP server.
    /// </summary>
    /// <remarks>
    ///   <para> This method builds a reference list (or directory list) of the available subscribed mailboxes on the IMAP server. The Pattern property is used to match the mailbox names. To examine the details of each mailbox, use the MailboxName, MailboxSelectable, MailboxSeparator, MailboxFlags, and MultipleMailboxData base class properties. </para>
    /// </remarks>
    public Task ListSubscribedMailboxes() { return ListSubscribedMailboxes(CancellationToken.None); }

    public async Task ListSubscribedMailboxes(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await ListSubscribedMailboxesGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.ListSubscribedMailboxes();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) ListSubscribedMailboxesGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Localizes the specified IMAP date for display in Date/Time fields.
    /// </summary>
    /// <remarks>
    ///   This method takes the IMAP Date format and converts it to the specified local format. This format uses the one specified in the Date/Time property.
    /// </remarks>
    public Task<string> LocalizeDate(string dateTime) { return LocalizeDate(dateTime, CancellationToken.None); }

    public async Task<string> LocalizeDate(string dateTime, CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await LocalizeDateGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          // As in Config, there is no disposed check, so the call reaches obj even after disposal.
          // dateTime is passed as is.
          string returnValue = await obj.LocalizeDate(dateTime);
          return returnValue;
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) LocalizeDateGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Moves a message from the currently selected mailbox to the specified mailbox.
    /// </summary>
    /// <remarks>
    ///   This method takes the currently selected message and moves it to the location specified by the UID and TargetMailbox properties. For information on selecting messages, see <see cref="FetchMessage">FetchMessage</see>.
    /// </remarks>
    public Task MoveToMailbox() { return MoveToMailbox(CancellationToken.None); }

    public async Task MoveToMailbox(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await MoveToMailboxGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.MoveToMailbox();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) MoveToMailboxGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Polls the server to keep the connection open.
    /// </summary>
    /// <remarks>
    ///   This method resets the timeout timer on IMAP servers that have short response timeouts.
    /// </remarks>
    public Task Noop() { return Noop(CancellationToken.None); }

    public async Task Noop(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await NoopGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.Noop();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) NoopGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Renames the specified mailbox to a new name.
    /// </summary>
    public Task RenameMailbox(string newName) { return RenameMailbox(newName, CancellationToken.None); }

    /// <summary>
    /// newName is forwarded unchanged. This call does not check whether it is null or empty.
    /// </summary>
    public async Task RenameMailbox(string newName, CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await RenameMailboxGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.RenameMailbox(newName);
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) RenameMailboxGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Resets the connection to its initial state or to the log-out state.
    /// </summary>
    /// <remarks>
    ///   Calling this method resets any connection to its initial state or to 
    ///   the log-out state. When the connection is initially made to an IMAP
    ///   server, the control automatically enters the AIS_LOGIN state, which allows
    ///   the Login method to be called. If the Login connection fails, however,
    ///   the control remains in the AIS_CONNECT state, which will not allow the
    ///   Login method to be called. Call the Reset method to reset the control to
    ///   its original connection state.
    /// </remarks>
    public Task Reset() { return Reset(CancellationToken.None); }

    /// <summary>
    /// Reset has its own guard and may overlap an operation already running under another method's
    /// guard.
    /// </summary>
    public async Task Reset(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await ResetGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.U();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) ResetGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Resets the specified flags for the specified message.
    /// </summary>
    /// <remarks>
    ///   This method resets the flags specified in the Flags property. This affects the Unseen, Answered, Flagged, Deleted, Draft, and Recent properties on the selected message.
    /// </remarks>
    public Task ResetMessageFlags() { return ResetMessageFlags(CancellationToken.None); }

    /// <summary>
    /// Takes no flags argument and acts on what obj already holds. Its guard is separate from the
    /// one in UnsetMessageFlags, so the two calls can overlap.
    /// </summary>
    public async Task ResetMessageFlags(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await ResetMessageFlagsGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.ResetMessageFlags();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) ResetMessageFlagsGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Searches for messages matching a search criteria in the selected mailbox.
    /// </summary>
    /// <remarks>
    ///   <para> This method performs a search using the searchCriteria given. The search criteria may be any string supported by the IMAP protocol. The messages matching the search criteria may be listed with <see cref="ListMessages">ListMessages</see>.</para>
    /// 
    ///   <para> Example: 'searchString' = ALL.</para>
    /// 
    ///   <para> The format of the searchCriteria string must follow the formal syntax for search key scommands outlined in RFC 3501 (IMAP4rev1).</para>
    /// </remarks>
    public Task SearchMailbox(string searchCriteria) { return SearchMailbox(searchCriteria, CancellationToken.None); }

    /// <summary>
    /// searchCriteria is forwarded unchanged. Null or empty strings reach obj and fail there, if at
    /// all.
    /// </summary>
    public async Task SearchMailbox(string searchCriteria, CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await SearchMailboxGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.SearchMailbox(searchCriteria);
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) SearchMailboxGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Selects the mailbox specified in the MailboxName property.
    /// </summary>
    /// <remarks>
    ///   This method attempts to select a mailbox specified in the MailboxName property.
    /// </remarks>
    public Task SelectMailbox() { return SelectMailbox(CancellationToken.None); }

    public async Task SelectMailbox(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await SelectMailboxGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.SelectMailbox();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) SelectMailboxGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Sends a command directly to the server.
    /// </summary>
    /// <remarks>
    ///   This method allows you to send a command directly to the server when you connect to an IMAP server. The line returned will appear as a OnCommandResponse event.
    /// </remarks>
    public Task SendCommand(string command) { return SendCommand(command, CancellationToken.None); }

    public async Task SendCommand(string command, CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await SendCommandGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.SendCommand(command);
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) SendCommandGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Sets the ACL for a user for the current mailbox.
    /// </summary>
    /// <remarks>
    ///   <para> This method sets the ACL (Access Control List) for a user for the current mailbox. If the server does not support ACLs then an error will occur when the command is sent to the server. Use <see cref="GetMailboxACL">GetMailboxACL</see> to limit the values for rights. </para>
    /// </remarks>
    public Task SetMailboxACL(string user, string rights) { return SetMailboxACL(user, rights, CancellationToken.None); }

    /// <summary>
    /// user and rights are forwarded unchanged, with no checks for null or empty in this layer.
    /// </summary>
    public async Task SetMailboxACL(string user, string rights, CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await SetMailboxACLGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.SetMailboxACL(user, rights);
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) SetMailboxACLGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Sets the stream for outgoing mail.
    /// </summary>
    /// <remarks>
    ///   <para> This method sets the messageStream specified to a data stream of outgoing e-mail that will be appended to a mailbox on the IMAP server. <see cref="AppendToMailbox">AppendToMailbox</see> must be called before this data is sent. </para>
    /// </remarks>
    public Task SetMessageStream(Stream messageStream) { return SetMessageStream(messageStream, CancellationToken.None); }

    /// <summary>
    /// The stream is handed to obj unchanged. This layer neither reads it nor disposes it, and a
    /// null stream is passed on as well.
    /// </summary>
    public async Task SetMessageStream(Stream messageStream, CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await SetMessageStreamGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.SetMessageStream(messageStream);
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) SetMessageStreamGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Initiates the process of synchronizing with the IMAP Server.
    /// </summary>
    /// <remarks>
    ///   <para>Initiate the process of synchronizing with the IMAP Server in order to receive important information about changes to the selected mailbox. Therefore, whenever a new mail message is waiting in the IMAP Server, a response will be returned instantly via the OnExists event (or OnExpunge in some cases). </para>
    /// </remarks>
    public Task StartIdle() { return StartIdle(CancellationToken.None); }

    /// <summary>
    /// StartIdle and StopIdle use separate guards, so StopIdle is never queued behind a StartIdle
    /// call that is still awaiting obj.
    /// </summary>
    public async Task StartIdle(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await StartIdleGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.StartIdle();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) StartIdleGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Ends the IDLE process.
    /// </summary>
    /// <remarks>
    ///   This terminates the synchronization signal with the IMAP Server.
    /// </remarks>
    public Task StopIdle() { return StopIdle(CancellationToken.None); }

    /// <summary>
    /// Can run while StartIdle is still in progress because the guards differ. Its token then
    /// replaces the StartIdle token on obj.
    /// </summary>
    public async Task StopIdle(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await StopIdleGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.StopIdle();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) StopIdleGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Subscribes to the mailbox specified in MailboxName.
    /// </summary>
    /// <remarks>
    ///   This method attempts to subscribe to the mailbox specified in MailboxName.
    /// </remarks>
    public Task SubscribeMailbox() { return SubscribeMailbox(CancellationToken.None); }

    public async Task SubscribeMailbox(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await SubscribeMailboxGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.Yp();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) SubscribeMailboxGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Resets the specified flags for the specified message.
    /// </summary>
    /// <remarks>
    ///   This method resets the flags specified in the Flags property. This affects the Unseen, Answered, Flagged, Deleted, Draft, and Recent properties on the selected message.
    /// </remarks>
    public Task UnsetMessageFlags() { return UnsetMessageFlags(CancellationToken.None); }

    /// <summary>
    /// Same shape as ResetMessageFlags but calls a different obj method under its own guard.
    /// Neither call waits for the other.
    /// </summary>
    public async Task UnsetMessageFlags(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await UnsetMessageFlagsGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.Yt();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) UnsetMessageFlagsGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

    /// <summary>
    ///   Unsubscribes from the mailbox specified in MailboxName.
    /// </summary>
    /// <remarks>
    ///   This method attempts to unsubscribe from the mailbox specified in MailboxName.
    /// </remarks>
    public Task UnsubscribeMailbox() { return UnsubscribeMailbox(CancellationToken.None); }

    public async Task UnsubscribeMailbox(CancellationToken cancellationToken) {
      RTKCheck();
      try {
        await UnsubscribeMailboxGuard.WaitAsync(cancellationToken);
        try {
          obj.n(cancellationToken);
          if (!disposed) {
            await obj.YR();
          }
        } finally { 
          obj.n(CancellationToken.None);
          if (!disposed) UnsubscribeMailboxGuard.Release();
        }
      } catch (CoreException e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
    }

  }
}
