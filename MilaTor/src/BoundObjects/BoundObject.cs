/*
 * Routes a page request to one of four handlers by its hardware name, passing the operation,
 * payload and callback through unchanged. The handlers come from the constructor and are never
 * replaced here.
 */
using CefSharp;

namespace MilaTor.BoundObjects
{
	public class BoundObject
	{
		private readonly CloudCheckoutBoundObject _cloudCheckoutBoundObject;
		private readonly ScalesBoundObject _scalesBoundObject;
		private readonly ReceiptPrinterBoundObject _receiptPrinterBoundObject;
		private readonly ApplicationBoundObject _applicationBoundObject;

		public BoundObject(CloudCheckoutBoundObject cloudCheckoutBoundObject, ScalesBoundObject scalesBoundObject, ReceiptPrinterBoundObject receiptPrinterBoundObject, ApplicationBoundObject applicationBoundObject)
		{
			_cloudCheckoutBoundObject = cloudCheckoutBoundObject;
			_scalesBoundObject = scalesBoundObject;
			_receiptPrinterBoundObject = receiptPrinterBoundObject;
			_applicationBoundObject = applicationBoundObject;
		}

		/// <summary>
		/// A hardware name that matches no case returns without calling or disposing the callback.
		/// The scales handler is the only one not given the data argument.
		/// </summary>
		public void Run(string hardware, string operation, string data, IJavascriptCallback callback)
		{
			switch (hardware)
			{
				case "kkm":
					_cloudCheckoutBoundObject.Run(operation, data, callback);
					break;
				case "scales":
					_scalesBoundObject.Run(operation, callback);
					break;
				case "receipt_printer":
					_receiptPrinterBoundObject.Run(operation, data, callback);
					break;
				case "app":
					_applicationBoundObject.Run(operation, data, callback);
					break;
			}
		}
	}
}
