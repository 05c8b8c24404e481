/*
 * Holds one optimal gateway reference id and raises PropertyChanged named "RefId" on every set;
 * the handler is copied to a local first so it cannot turn null between the check and the call.
 */
using System.ComponentModel;


namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
	/// <summary>
	/// Field names refer to the ServiceDTO
	/// </summary>
	public class OptimalGatewayRefDTO
	{

		private string refId;
		public string RefId
		{
			get { return refId; }
			set
			{
				refId = value;
				RaisePropertyChanged("RefId");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
