''' <summary>
''' Adds two integers with plain Integer addition, which throws an OverflowException when the sum
''' leaves the Integer range.
''' </summary>
Public Class Calculator
	Public Function Add(ByVal a As Integer, ByVal b As Integer) As Integer
		Return a + b
	End Function
End Class
