using System;
using System.Collections.Generic;
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// A GLSL program of one vertex and one fragment shader. It is made empty (no GL work) and
	/// compiled by RecompileShader on the RC thread. Uniforms can be set whether or not the program
	/// is the active one: the active program is put back afterwards.
	/// </summary>
	public sealed class ManagedShader : IDisposable
	{
		private int m_program;
		private int m_generation;
		private readonly Dictionary<string, int> m_uniformLocations = new Dictionary<string, int>();

		/// <summary>
		/// Compiles and links the two sources into a new program that replaces the old one.
		/// </summary>
		public void RecompileShader(string vertexShaderSource, string fragmentShaderSource)
		{
			int vertexShader = Compile(ShaderType.VertexShader, vertexShaderSource);
			int fragmentShader;
			try
			{
				fragmentShader = Compile(ShaderType.FragmentShader, fragmentShaderSource);
			}
			catch
			{
				GL.DeleteShader(vertexShader);
				throw;
			}
			int program = GL.CreateProgram();
			GL.AttachShader(program, vertexShader);
			GL.AttachShader(program, fragmentShader);
			GL.LinkProgram(program);
			GL.DetachShader(program, vertexShader);
			GL.DetachShader(program, fragmentShader);
			GL.DeleteShader(vertexShader);
			GL.DeleteShader(fragmentShader);
			int linked;
			GL.GetProgram(program, GetProgramParameterName.LinkStatus, out linked);
			if (linked == 0)
			{
				string log = GL.GetProgramInfoLog(program);
				GL.DeleteProgram(program);
				throw new OpenGLCanvasException("The shader program does not link: " + log);
			}
			DeleteProgram();
			m_program = program;
			m_generation = GLResourceManager.Instance.Generation;
			m_uniformLocations.Clear();
		}

		public void ActivateShader()
		{
			GL.UseProgram(Program);
		}

		public void DeactivateShader()
		{
			GL.UseProgram(0);
		}

		public void SetUniformBool(string name, bool value)
		{
			SetUniform(name, location => GL.Uniform1(location, value ? 1 : 0));
		}

		public void SetUniformInt(string name, int value)
		{
			SetUniform(name, location => GL.Uniform1(location, value));
		}

		public void SetUniformFloat(string name, float value)
		{
			SetUniform(name, location => GL.Uniform1(location, value));
		}

		public void SetUniformVector3f(string name, float x, float y, float z)
		{
			SetUniform(name, location => GL.Uniform3(location, x, y, z));
		}

		public void SetUniformVector4f(string name, float x, float y, float z, float w)
		{
			SetUniform(name, location => GL.Uniform4(location, x, y, z, w));
		}

		/// <summary>
		/// Binds the 1D texture to the texture unit and points the sampler at that unit.
		/// </summary>
		public void SetUniformSampler1D(string name, uint texture, int unit)
		{
			BindTexture(TextureTarget.Texture1D, texture, unit);
			SetUniformInt(name, unit);
		}

		/// <summary>
		/// Binds the 2D texture to the texture unit and points the sampler at that unit.
		/// </summary>
		public void SetUniformSampler2D(string name, uint texture, int unit)
		{
			BindTexture(TextureTarget.Texture2D, texture, unit);
			SetUniformInt(name, unit);
		}

		/// <summary>
		/// The location of a vertex attribute, or uint.MaxValue (-1) when the program has none of
		/// that name.
		/// </summary>
		public uint GetAttributeLocation(string name)
		{
			return (uint)GL.GetAttribLocation(Program, name);
		}

		public void Dispose()
		{
			DeleteProgram();
		}

		private int Program
		{
			get { return m_generation == GLResourceManager.Instance.Generation ? m_program : 0; }
		}

		private void SetUniform(string name, Action<int> set)
		{
			int program = Program;
			if (program == 0)
			{
				return;
			}
			int location;
			if (!m_uniformLocations.TryGetValue(name, out location))
			{
				location = GL.GetUniformLocation(program, name);
				m_uniformLocations[name] = location;
			}
			if (location < 0)
			{
				return;
			}
			int current;
			GL.GetInteger(GetPName.CurrentProgram, out current);
			if (current != program)
			{
				GL.UseProgram(program);
			}
			set(location);
			if (current != program)
			{
				GL.UseProgram(current);
			}
		}

		private static void BindTexture(TextureTarget target, uint texture, int unit)
		{
			GL.ActiveTexture(TextureUnit.Texture0 + unit);
			GL.BindTexture(target, texture);
			GL.ActiveTexture(TextureUnit.Texture0);
		}

		private static int Compile(ShaderType type, string source)
		{
			int shader = GL.CreateShader(type);
			GL.ShaderSource(shader, source);
			GL.CompileShader(shader);
			int compiled;
			GL.GetShader(shader, ShaderParameter.CompileStatus, out compiled);
			if (compiled == 0)
			{
				string log = GL.GetShaderInfoLog(shader);
				GL.DeleteShader(shader);
				throw new OpenGLCanvasException("The " + type + " does not compile: " + log);
			}
			return shader;
		}

		private void DeleteProgram()
		{
			int program = m_program;
			m_program = 0;
			if (program != 0)
			{
				GLResourceManager.Instance.DeleteLater(m_generation, () => GL.DeleteProgram(program));
			}
		}
	}
}
