using Jalronor.Sdk.Desktop;
using Jalronor.Sdk.Desktop.Links;
using Jalronor.Sdk.Desktop.Updates;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace BriroTor.Application.Updates;

/// <summary>
///   The offer of a newer version of Garvotec: the question whether one was published, answered
///   periodically in the background and on demand, and, for a package which can update the
///   application itself, the update which goes with it.
/// </summary>
public sealed class UpdateOffer : IDisposable
{
   /// <summary>
   ///   Allows the application to come up before it is asked whether a newer version is published.
   /// </summary>
   public static readonly TimeSpan CheckDelay = TimeSpan.FromSeconds(10);

   /// <summary>
   ///   How often the releases are asked whether a newer version is available.
   /// </summary>
   public static readonly TimeSpan CheckInterval = TimeSpan.FromHours(6);

   private readonly IDesktopUpdates _updates;
   private readonly IExternalLinks _links;
   private readonly TimeProvider _time;
   private readonly ILogger<UpdateOffer> _logger;
   private readonly CancellationTokenSource _disposing = new ();
   private readonly Lock _gate = new ();

   private OfferedUpdate? _offered;
   private bool _started;

   // The version the user has gone on without, so that it is forgotten with the process and offered
   // again on the next one.
   private string? _dismissed;

   private Task<UpdateCheck>? _checkingNow;
   private DateTimeOffset? _lastChecked;

   public UpdateOffer ( IDesktopUpdates updates, IExternalLinks links,
                        IOptions<DesktopUpdatesOptions> options, TimeProvider time,
                        ILogger<UpdateOffer> logger )
   {
      ArgumentNullException.ThrowIfNull ( updates );
      ArgumentNullException.ThrowIfNull ( links );
      ArgumentNullException.ThrowIfNull ( options );
      ArgumentNullException.ThrowIfNull ( time );
      ArgumentNullException.ThrowIfNull ( logger );

      _updates = updates;
      _links = links;
      _time = time;
      _logger = logger;

      CurrentVersion = options.Value.CurrentVersion;
   }

   public string CurrentVersion { get; }

   /// <summary>
   ///   When the releases have been last asked whether a newer version is published.
   /// </summary>
   public DateTimeOffset? LastChecked
   {
      get { lock ( _gate ) return _lastChecked; }
   }

   /// <summary>
   ///   The offered update, or <c>null</c> when up to date or dismissed.
   /// </summary>
   public OfferedUpdate? Offered
   {
      get { lock ( _gate ) return _offered; }
   }

   /// <summary>
   ///   Something has changed -- whether a newer version has been found, its download reported
   ///   progress or failed, or the user has dismissed it.
   /// </summary>
   public event Action? Changed;

   /// <summary>
   ///   The releases have been asked whether a newer version is published, and it is known whether
   ///   one is.
   /// </summary>
   public event Action? Checked;

   /// <summary>
   ///   Starts asking periodically, in the background, but only once.
   /// </summary>
   public void Start ()
   {
      lock ( _gate )
      {
         if ( _started ) return;

         _started = true;
      }

      _ = CheckPeriodicallyAsync ( _disposing.Token );
   }

   /// <summary>
   ///   Asks the releases now -- or joins the check on demand which is under way already, so that
   ///   the releases are not read a second time.
   /// </summary>
   public Task<UpdateCheck> CheckNowAsync ( CancellationToken cancellationToken )
   {
      Task<UpdateCheck> checking;

      lock ( _gate )
      {
         var underWay = _checkingNow;

         // A finished check is not joined. A later call asks the releases again, while calls made
         // during a check share that one task. The task runs on the disposal token, not the
         // caller's, so one caller cannot cancel it for the others.
         if ( underWay is null or { IsCompleted: true } ) _checkingNow = CheckOnDemandAsync ( _disposing.Token );

         checking = _checkingNow;
      }

      // The caller's token only abandons the wait. The shared check goes on for any other caller.
      return checking.WaitAsync ( cancellationToken );
   }

   /// <summary>
   ///   Starts installing the offered update -- the package of the new version of the application,
   ///   which then takes over.
   /// </summary>
   public async Task ApplyAsync ( CancellationToken cancellationToken )
   {
      OfferedUpdate offered;

      lock ( _gate )
      {
         var current = _offered;

         // Only an update of the applied mode that is not already downloading. A second call
         // during a download returns without effect.
         if ( current is not { Downloading: false, Update: { Mode: DesktopUpdateMode.ApplyInPlace } } ) return;

         offered = current;

         // The download is marked before the gate is released, so a concurrent ApplyAsync returns
         // and Offer does not replace this update.
         _offered = current with { Downloading = true, Progress = 0, Failed = false };
      }

      Changed?.Invoke ();

      try
      {
         // Progress comes back through Report, which drops anything arriving after the download
         // has ended or been dismissed.
         await _updates.ApplyAsync ( offered.Update, new Downloaded ( this ), cancellationToken );
      }
      catch ( OperationCanceledException ) when ( cancellationToken.IsCancellationRequested )
      {
         // A cancelled download is offered again as it was, without being marked failed.
         OfferAgain ( offered with { Failed = false } );
      }
      catch ( Exception error )
      {
         _logger.LogWarning ( error, "The update {Version} of Garvotec could not be downloaded.", offered.Update.Version );

         OfferAgain ( offered with { Failed = true } );
      }
   }

   /// <summary>
   ///   Opens the package of the offered update -- the way to install it, for one which comes as a
   ///   package of its own.
   /// </summary>
   public async Task DownloadAsync ( CancellationToken cancellationToken )
   {
      // Only an update that comes as a package of its own can be opened this way.
      if ( Offered?.Update is not { Mode: DesktopUpdateMode.Download, PackageUri: { } package } ) return;

      try { await _links.OpenAsync ( package, cancellationToken ); }
      catch ( Exception error ) when ( error is not OperationCanceledException || !cancellationToken.IsCancellationRequested )
      {
         _logger.LogWarning ( error, "The package {Package} of the update of Garvotec could not be opened.",
                              package );

         // The offer stays when the package cannot be opened, so the user can try again.
         return;
      }

      // The package is installed on its own -- the running Garvotec is not the one to install it.
      Dismiss ();
   }

   /// <summary>
   ///   Goes on without the offered update, which is not offered again until a newer one comes to
   ///   the releases.
   /// </summary>
   public void Dismiss ()
   {
      lock ( _gate )
      {
         // This also applies during a download. Its later progress and outcome are then dropped.
         if ( _offered is null ) return;

         _dismissed   = _offered.Update.Version;
         _offered     = null;
      }

      Changed?.Invoke ();
   }

   public void Dispose ()
   {
      // A second Dispose skips Cancel, which would throw on the disposed source.
      if ( !_disposing.IsCancellationRequested ) _disposing.Cancel ();

      _disposing.Dispose ();
   }

   private async Task CheckPeriodicallyAsync ( CancellationToken disposing )
   {
      try
      {
         // With ConfigureAwait(false), Changed and Checked may be raised on a pool thread.
         await Task.Delay ( CheckDelay, _time, disposing ).ConfigureAwait ( false );

         while ( true )
         {
            // The timer starts now, not after the check, which goes on its own course in between.
            var next = Task.Delay ( CheckInterval, _time, disposing );

            await CheckAsync ( disposing ).ConfigureAwait ( false );
            // If a check takes longer than the interval, the next one starts as soon as it ends.
            await next.ConfigureAwait  ( false );
         }
      }
      catch ( OperationCanceledException ) when ( disposing.IsCancellationRequested ) {}
   }

   private async Task CheckAsync ( CancellationToken disposing )
   {
      DesktopUpdate? found;

      try { found = await _updates.CheckAsync ( disposing ).ConfigureAwait ( false ); }
      catch ( Exception error ) when ( error is not OperationCanceledException || !disposing.IsCancellationRequested )
      {
         // A check which cannot be made is not a fault -- the next one is tried in its turn.
         _logger.LogWarning ( error, "Garvotec could not find out whether a newer version of it was published." );

         return;
      }

      Answered ( found );
   }

   private async Task<UpdateCheck> CheckOnDemandAsync ( CancellationToken disposing )
   {
      // Returns to the caller first, which still holds the gate.
      await Task.Yield ();

      DesktopUpdate? found;

      try { found = await _updates.CheckAsync ( disposing ).ConfigureAwait ( false ); }
      catch ( Exception error ) when ( error is not OperationCanceledException || !disposing.IsCancellationRequested )
      {
         _logger.LogWarning ( error, "Garvotec could not find out whether a newer version of it was published." );

         return new UpdateCheck { Outcome = UpdateCheckOutcome.Failed };
      }

      Answered ( found );

      return found is null
                ? new UpdateCheck { Outcome = UpdateCheckOutcome.UpToDate }
                : new UpdateCheck { Outcome = UpdateCheckOutcome.Available, Update = found };
   }

   // When the releases have been asked, whether periodically or on demand.
   private void Answered ( DesktopUpdate? found )
   {
      // This is reached only when the releases answered. A failed check leaves the time of the
      // last one in place.
      lock ( _gate ) _lastChecked = _time.GetUtcNow ();

      if ( found is not null ) Offer ( found );

      Checked?.Invoke ();
   }

   private void Offer ( DesktopUpdate found )
   {
      lock ( _gate )
      {
         // An update being downloaded is not replaced.
         if ( _offered is { Downloading: true } ) return;

         // The same version found again does not replace the offer, so its Failed state is kept.
         if ( _offered is { } current && !found.IsNewerThan ( current.Update.Version ) ) return;
         // A dismissed version is offered again only once something newer than it is published.
         if ( _dismissed is { } dismissed && !found.IsNewerThan ( dismissed ) ) return;

         _offered = new OfferedUpdate { Update = found };
      }

      // Raised outside the gate, so handlers run without holding it.
      Changed?.Invoke ();
   }

   // A new offer, but only while nothing has come in their place -- a download cancelled away must
   // not bring back one which has since been dismissed or reported fresh over it.
   private void OfferAgain ( OfferedUpdate offered )
   {
      lock ( _gate )
      {
         var current = _offered;

         // This applies only to the same update, still downloading.
         if ( current is not { Downloading: true } || current.Update != offered.Update ) return;

         _offered = offered;
      }

      Changed?.Invoke ();
   }

   private void Report ( int percent )
   {
      // Only while an update is being downloaded -- a late report is dropped.
      lock ( _gate )
      {
         if ( _offered is not { Downloading: true } ) return;

         // For example, a report of 120 is shown as 100, and one of -5 as 0.
         _offered = _offered with { Progress = Math.Clamp ( percent, 0, 100 ) };
      }

      Changed?.Invoke ();
   }

   private sealed class Downloaded ( UpdateOffer offer ) : IProgress<int>
   {
      public void Report ( int value ) => offer.Report ( value );
   }
}
