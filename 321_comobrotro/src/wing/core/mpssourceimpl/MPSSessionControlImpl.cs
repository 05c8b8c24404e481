using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.obrotro.wing.core.mpssource;
using Behavior = com.obrotro.wing.core.Behavior;
using com.obrotro.wing.core.xmlclient.util;

namespace com.obrotro.wing.core.mpssourceimpl
{
	///<summary>
	///The implementation class for the MPSSessionControl Behavior that handles the communication with the
	///XML Service
	///</summary>
	public class MPSSessionControlImpl : MPSSessionControl, Behavior
	{
		/// <summary>
		/// The source supplies the name, farm config and facade used by every call; it is fixed for
		/// the life of this object.
		/// </summary>
		private readonly MPSSourceImpl mpsSource;

		///<summary>
		///Constructor for MPSSessionControlImpl
		///Classes implementing the Behavior interface should have the following constructor
		///(Required in DataSource._WGetBehavior_())
		///</summary>
		///<param name="mpsSource">The MPSSource to extract information from</param>
		public MPSSessionControlImpl(MPSSourceImpl mpsSource)
			: base()
		{
			this.mpsSource = mpsSource;
		}

		///#########################################################################
		/// Implemented Methods
		///#########################################################################

		/// <summary>
		/// Synchronously disconnects sessions. This method is equivalent to DisconnectSessionsAsync
		/// but used where asynchronous programming is undesired.
		/// </summary>
		/// <param name="env">The context in which this method is operating</param>
		/// <param name="tickets">A set of session tickets for sessions to disconnect</param>
		public bool DisconnectSessions(Context env, IList<Ticket> tickets)
		{
			// The token is looked up by source name and checked outside the try block, so a
			// missing token surfaces as AccessTokenRequiredException and is never converted.
			var accessToken = env.getAccessToken(mpsSource.Name);
			if (accessToken == null)
			{
				throw new com.obrotro.wing.AccessTokenRequiredException("Access token required for disconnect transaction", mpsSource.Name, mpsSource, null);
			}

			try
			{
				// Filtering runs before the farm call so sessions from other farms are never sent;
				// only TransactionStatusException is caught here, and other exceptions propagate
				// unchanged.
				var filteredTickets = FilterTicketsByFarmName(tickets);
				return mpsSource.FarmFacade.DisconnectSessions(env, accessToken, filteredTickets);
			}
			catch (com.obrotro.wing.core.xmlclient.types.TransactionStatusException e)
			{
				// A null result means the status is not access-token related; the failure is then
				// reported as a source I/O error wrapping the original exception.
				var convertedException = AccessStatusConverter.convertToException(e, "Access token exception in disconnect transaction",
					accessToken, mpsSource.Name, mpsSource, mpsSource);
				if (convertedException != null)
				{
					throw convertedException;
				}

				throw new com.obrotro.wing.SourceIOException(e);
			}
		}

		/// <summary>
		/// Disconnects sessions. Grabs access token from context, and filters out tickets that do not meet farm name criteria from farm config
		/// Throws AccessTokenException if there is a problem getting access token
		/// </summary>
		/// <param name="env">Context that needs to be used for processing this call</param>
		/// <param name="tickets">The tickets which we need to do Disconnect for</param>
		public async Task<bool> DisconnectSessionsAsync(Context env, IList<Ticket> tickets)
		{
			var accessToken = env.getAccessToken(mpsSource.Name);
			if (accessToken == null)
			{
				throw new com.obrotro.wing.AccessTokenRequiredException("Access token required for disconnect transaction", mpsSource.Name, mpsSource, null);
			}

			try
			{
				var filteredTickets = FilterTicketsByFarmName(tickets);
				// The same filtering, token and error-conversion rules as DisconnectSessions apply
				// here; keep the two paths in step.
				bool response = await mpsSource.FarmFacade.DisconnectSessionsAsync(env, accessToken, filteredTickets);
				return response;
			}
			catch (com.obrotro.wing.core.xmlclient.types.TransactionStatusException e)
			{
				var convertedException = AccessStatusConverter.convertToException(e, "Access token exception in disconnect transaction",
					accessToken, mpsSource.Name, mpsSource, mpsSource);
				if (convertedException != null)
				{
					throw convertedException;
				}

				throw new com.obrotro.wing.SourceIOException(e);
			}
		}


		/// <summary>
		/// Synchronously logoffs sessions. This method is equivalent to LogOffSessionsAsync
		/// but used where asynchronous programming is undesired.
		/// </summary>
		/// <param name="env">The context in which this method is operating</param>
		/// <param name="tickets">A set of session tickets for sessions to logoff</param>
		/// <returns>True if at least one session was successfully logged off; false otherwise</returns>
		public bool LogoffSessions(Context env, IList<Ticket> tickets)
		{
			var accessToken = env.getAccessToken(mpsSource.Name);
			if (accessToken == null)
			{
				throw new com.obrotro.wing.AccessTokenRequiredException("Access token required for disconnect transaction", mpsSource.Name, mpsSource, null);
			}

			try
			{
				// The same filtering and error-conversion rules as the disconnect path apply to
				// logoff.
				var filteredTickets = FilterTicketsByFarmName(tickets);
				return mpsSource.FarmFacade.LogoffSessions(env, accessToken, filteredTickets);
			}
			catch (com.obrotro.wing.core.xmlclient.types.TransactionStatusException e)
			{
				var convertedException = AccessStatusConverter.convertToException(e, "Access token exception in disconnect transaction",
					accessToken, mpsSource.Name, mpsSource, mpsSource);
				if (convertedException != null)
				{
					throw convertedException;
				}

				throw new com.obrotro.wing.SourceIOException(e);
			}
		}

		/// <summary>
		/// Logoffs sessions. Grabs access token from context, and filters out tickets that do not meet farm name criteria from farm config
		/// Throws AccessTokenException if there is a problem getting access token
		/// </summary>
		/// <param name="env">Context that needs to be used for processing this call</param>
		/// <param name="tickets">The tickets which we need to do Logoff for</param>
		public async Task<bool> LogoffSessionsAsync(Context env, IList<Ticket> tickets)
		{
			var accessToken = env.getAccessToken(mpsSource.Name);
			if (accessToken == null)
			{
				throw new com.obrotro.wing.AccessTokenRequiredException("Access token required for disconnect transaction", mpsSource.Name, mpsSource, null);
			}

			try
			{
				var filteredTickets = FilterTicketsByFarmName(tickets);
				// The same rules as LogoffSessions apply; keep the two paths in step.
				bool response = await mpsSource.FarmFacade.LogoffSessionsAsync(env, accessToken, filteredTickets);
				return response;
			}
			catch (com.obrotro.wing.core.xmlclient.types.TransactionStatusException e)
			{
				var convertedException = AccessStatusConverter.convertToException(e, "Access token exception in disconnect transaction",
					accessToken, mpsSource.Name, mpsSource, mpsSource);
				if (convertedException != null)
				{
					throw convertedException;
				}

				throw new com.obrotro.wing.SourceIOException(e);
			}
		}


		/// <summary>
		/// Keeps only tickets whose FarmName equals the configured farm name exactly (ordinal,
		/// case-sensitive string comparison). When FarmConfig is null the result is always empty,
		/// so no session is acted on. A null ticket list throws from Where only when FarmConfig is
		/// set. Duplicates are kept as given.
		/// </summary>
		private List<Ticket> FilterTicketsByFarmName(IEnumerable<Ticket> tickets)
		{
			var filteredTickets = new List<Ticket>();

			// Without a farm config there is no name to match, so every ticket is dropped rather
			// than sent.
			if (mpsSource.FarmConfig != null)
			{
				var farmName = mpsSource.FarmConfig.Name;

				filteredTickets.AddRange(tickets.Where(t => t.FarmName == farmName));

			}
			return filteredTickets;
		}
	}
}
