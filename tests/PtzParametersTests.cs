using System;
using Xunit;

using CaldaVan.DigitalWatchdog.Driver;

namespace CaldaVan.DigitalWatchdog.Tests
{
	public class PtzParametersTests
	{
		[Fact]
		public void Reply_IsParsedWithEachAxisClampedToItsRange()
		{
			PtzParameters ptz = new PtzParameters("{\"error\":\"0\",\"errorString\":\"\",\"reply\":{\"x\":1.5,\"y\":-0.25,\"z\":-2}}");
			Assert.False(ptz.HasError);
			Assert.Equal(1.0M, ptz.X);
			Assert.Equal(-0.25M, ptz.Y);
			Assert.Equal(0.0M, ptz.Z);
			Assert.Equal(1.0M, ptz.Speed);

			ptz.IncrementPan();
			ptz.DecrementTilt();
			ptz.DecrementZoom();
			ptz.IncrementSpeed();
			Assert.Equal(1.0M, ptz.X);
			Assert.Equal(-0.35M, ptz.Y);
			Assert.Equal(0.0M, ptz.Z);
			Assert.Equal(1.0M, ptz.Speed);

			PtzParameters refused = new PtzParameters("{\"error\":\"1\",\"errorString\":\"No PTZ\",\"reply\":null}");
			Assert.True(refused.HasError);
			Assert.Equal(0.0M, refused.X);
		}

		[Fact]
		public void BadJson_ThrowsArgumentException()
		{
			Assert.Throws<ArgumentException>(() => new PtzParameters("{\"reply\":"));
		}
	}
}
